/*
 * Defines a lookup that returns data directories under a root path through the
 * System.IO.Abstractions interfaces.
 */
using System.Collections.Generic;
using System.IO.Abstractions;

namespace Landeno.PlugIns.Backend.PathFinding
{
    public interface IDataDirectoryLocator
    {
        IEnumerable<IDirectoryInfo> GetDirectories(string rootPath);
    }
}
