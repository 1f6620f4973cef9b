/*
 * Internal kinds of change; None is the default value, followed by Del, Add and Replace.
 */
namespace Brimerel.Chromeleon.Sii.Utilities
{
    internal enum ChangeType
    {
        None,
        Del,
        Add,
        Replace
    }
}
