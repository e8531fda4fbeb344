/*
 * Categories for script compile errors; Other is the enum's default value.
 */
namespace ECMCommander.Scripting.JavaClient
{
    public enum JintCompileErrorCategory
    {
        Other,
        Syntax,
        ReferenceMissing,
        ClrOverloadMismatch
    }
}
