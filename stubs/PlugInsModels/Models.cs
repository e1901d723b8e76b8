// Stands in for the plug-in models library, which is not here: the types that the contracts in
// part 002 name. Nothing in the suite calls those contracts, so the types hold nothing.
namespace Landeno.PlugIns.Models.Queries
{
    public class SearchPossibilities
    {
    }
}

namespace Landeno.PlugIns.Models
{
    public class SearchTableLocationInformation
    {
    }

    public class SortDefinition
    {
    }
}

namespace Landeno.PlugIns.Models.Enums
{
    public enum SearchTableFileFormats
    {
    }
}
