/*
 * Checks what LoadScripts and JintCache make of a folder (scripts, libraries, text resources and
 * assets), along with properties parsing and the lookup of assets and images.
 */
using System.IO;
using System.Linq;
using ECMCommander.Scripting.JavaClient.Example;
using Xunit;

namespace ECMCommander.Scripting.JavaClient.Tests
{
    public class ScriptLoadingTests
    {
        [Fact]
        public void FolderGivesScriptsLibrariesAssetsAndTexts()
        {
            string dir = TestScripts.Folder(
                "main.js", "function check() { return [i18n.get('greeting'), i18n.getText('greeting'), i18n.translate('x'), translate('greeting'), " +
                           "utils.getText('ui', 'msg'), translations['greeting'], textResources['texts'].length > 0].join(); }",
                "sub/other.js", "",
                "LIB_util.js", "",
                "texts.properties", "greeting=Hello\nui.msg=Message",
                "img/icon.png", "");
            JintCache cache = Program.LoadScripts(dir);
            JintRuntime runtime = new ExampleHost().Start(cache);

            // Scripts in subfolders are listed by file name, and a name starting with LIB_ in any
            // case is a library rather than a script; empty texts still count.
            Assert.Equal(new[] { "main.js", "other.js" }, cache.Codes.Select(c => c.Name).OrderBy(n => n));
            Assert.Equal("LIB_util.js", cache.LibFiles.Single().Name);
            // An asset is found by its name without folder or extension.
            Assert.Equal(Path.Combine(dir, "img", "icon.png"), cache.ResolveAssetPath("icon"));
            // greeting is reachable in several ways; utils.getText joins its two arguments with a
            // dot into ui.msg, and the unknown key x comes back as itself.
            Assert.Equal("Hello,Hello,x,Hello,Message,Hello,true", runtime.CallFunction("check"));
        }

        [Fact]
        public void PropertiesFollowTheJavaRules()
        {
            var cache = new JintCache();
            cache.AddTextResource("a.properties",
                "# comment\n! comment too\neq=1\ncolon: 2\nspace 3\nspaced = 4\nlong=first\\\nsecond\ntab=x\\ty\nuni=\\u0041B\nesc\\=key=v\n=empty\ntwice=old");
            cache.AddTextResource("b.properties", "twice=new");

            Assert.Equal(new[] { "1", "2", "3", "4", "firstsecond", "x\ty", "AB", "v", "new" },
                new[] { "eq", "colon", "space", "spaced", "long", "tab", "uni", "esc=key", "twice" }.Select(cache.Translate));
            // There are 9 entries: the keyless line adds none, and twice is replaced, not added.
            Assert.Equal(9, cache.Translations.Count);
            Assert.Equal("unknown", cache.Translate("unknown"));
        }

        [Fact]
        public void AssetsResolveByNameInOrderAndSvgGivesNoImage()
        {
            string dir = TestScripts.Folder("logo.svg", "<svg/>");
            string png = Path.Combine(dir, "save.png");
            TestScripts.WritePng(png);
            var cache = new JintCache();
            cache.AddAsset("a/Save.png", "first");
            cache.AddAsset("b/Save.png", png);
            cache.AddAsset("logo.svg", Path.Combine(dir, "logo.svg"));

            // An exact name gives its registered path even though that path is no real file.
            Assert.Equal("first", cache.ResolveAssetPath("a/Save.png"));
            // Without an exact match the lookup falls back to the file name, and the test expects
            // b's real file. A different extension still matches and an unknown name gives null.
            // Image lookup ignores case but returns nothing for SVG.
            Assert.Equal(png, cache.ResolveAssetPath("c/Save.png"));
            Assert.Equal(png, cache.ResolveAssetPath("Save.gif"));
            Assert.Null(cache.ResolveAssetPath("Open"));
            Assert.NotNull(cache.ResolveImage("save"));
            Assert.Null(cache.ResolveImage("logo"));
        }
    }
}
