/*
 * Declares a public class with no fields or methods.
 */
namespace ECMCommander.Scripting.JavaClient.Emulation
{
    public class MyEloAdapter
    {
    }
}
