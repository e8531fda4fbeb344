/*
 * Holds one compile error report: the script name or object id, message, exception text, an
 * optional line and column, and a category.
 */
namespace ECMCommander.Scripting.JavaClient
{
    public class JintCompileError
    {
        public string ScriptName { get; set; }
        public string ObjectId { get; set; }
        public string Message { get; set; }
        public string ExceptionText { get; set; }
        public int? Line { get; set; }
        public int? Column { get; set; }
        public JintCompileErrorCategory Category { get; set; }
    }
}
