/*
 * Declares two JSON text modes, Compact (0, the default) and Indent, in SimpleJSON.
 */
using System.IO.Compression;

namespace SimpleJSON
{
    public enum JSONTextMode
    {
        Compact,
        Indent
    }
}
