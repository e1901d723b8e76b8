/*
 * Defines a single call that summarises a collection of articles into a SearchPossibilities result
 * for the search.
 */
using System.Collections.Generic;
using Landeno.PlugInComponents.Model;
using Landeno.PlugIns.Models.Queries;

namespace Landeno.PlugIns.Backend.ArticleSearch.Queries
{
    public interface IProductInformationProvider
    {
        SearchPossibilities GetProductInformation(IEnumerable<Article> articles);
    }
}
