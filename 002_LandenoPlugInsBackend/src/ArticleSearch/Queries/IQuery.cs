/*
 * Defines a query that extracts a set of distinct TResult values from an article collection.
 */
using System.Collections.Generic;
using Landeno.PlugInComponents.Model;

namespace Landeno.PlugIns.Backend.ArticleSearch.Queries
{
    public interface IQuery<TResult>
    {
        HashSet<TResult> Fetch(IEnumerable<Article> dataContext);
    }
}
