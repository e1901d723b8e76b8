/*
 * Defines a yes-or-no test that decides whether a single article satisfies a search condition.
 */
using Landeno.PlugInComponents.Model;

namespace Landeno.PlugIns.Backend.ArticleSearch.Filter
{
    public interface IFilter
    {
        bool IsMatch(Article article);
    }
}
