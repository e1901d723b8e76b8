/*
 * Defines how search table files are located for a root path, language id and file format, and how
 * the data version is read from a data path.
 */
using System.Collections.Generic;
using Landeno.PlugIns.Models;
using Landeno.PlugIns.Models.Enums;

namespace Landeno.PlugIns.Backend.PathFinding
{
    public interface ISearchTableLocator
    {
        List<SearchTableLocationInformation> GetSearchTablePaths(string rootPath, int lcid, SearchTableFileFormats fileFormat);
        int GetDataVersionFromFile(string dataPath);
    }
}
