/*
 * The template engine's three token kinds: Code, Eval and Text.
 */
namespace XLua.TemplateEngine
{
    public enum TokenType { Code, Eval, Text };
}
