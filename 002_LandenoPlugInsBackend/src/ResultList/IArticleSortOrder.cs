/*
 * Defines a provider exposing an ordered list of SortDefinition entries used to sort articles in
 * result lists.
 */
using System.Collections.Generic;
using Landeno.PlugIns.Models;

namespace Landeno.PlugIns.Backend.ResultList
{
    public interface IArticleSortOrder
    {
        List<SortDefinition> SortOrder { get; }
    }
}
