using System;
using System.Linq;

namespace Theta
{
    /// <summary>
    /// LatinExtended: enumeration of special LaTeX Math symbols available from the "Latin Extended" set
    /// </summary>
    public enum LatinExtended { Zbar }
}
