/*
 * Hosts a set of JavaClient-style scripts, each compiled into its own Jint engine, and dispatches
 * events and function calls to them. The constructor gives every engine the same globals (cookies,
 * workspace, archive, IX connection, ribbon and a JavaScript bootstrap that imitates a few Java
 * APIs) before compiling it. Files that fail to compile are recorded as categorized errors and
 * take no further part. After compilation the eloExpandRibbon event fires, and ribbon tabs, bands
 * and script buttons are built from legacy getExtra… functions and from eloScriptButtonNStart
 * functions found in the script source. Cookies, global objects and the workspace adapter are
 * single instances shared by all engines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using EloixClient.IndexServer;
using ECMCommander.Scripting.JavaClient.Emulation;
using ECMCommander.Scripting.JavaClient.Ribbon;
using Jint;
using Jint.Native;
using Jint.Runtime.Interop;
using log4net;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;

namespace ECMCommander.Scripting.JavaClient
{
    public class JintRuntime
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(JintRuntime));
        /// <summary>
        /// Event names that start with "elo" also reach workspace local events with that prefix
        /// removed, so eloWorkspaceStarted is delivered locally as WorkspaceStarted.
        /// </summary>
        public const string EVENT_INDEXDIALOG_OK_START = "eloIndexDialogOkStart";
        public const string EVENT_INDEXDIALOG_SET_DOC_MASK = "eloIndexDialogSetDocMask";
        public const string EVENT_CHECKOUT_DOCUMENT_AVAILABLE = "eloCheckoutDocumentAvailable";
        public const string EVENT_PREVIEW_DONE = "eloPreviewDone";
        public const string EVENT_SCRIPTS_RELOADED = "eloScriptsReloaded";
        public const string EVENT_TREE_SELECT_END = "eloTreeSelectEnd";
        public const string EVENT_TREE_SELECT_START = "eloTreeSelectStart";
        public const string EVENT_WORKSPACE_STARTED = "eloWorkspaceStarted";
        public const string EVENT_WORKSPACE_CLOSING = "eloWorkspaceClosing";
        public const string EVENT_INSTALL_RIBBON = "eloExpandRibbon";
        /// <summary>
        /// The three FUNCTION_ names are legacy functions whose string results, read in the order
        /// tabs, bands, positions, define ribbon content.
        /// </summary>
        public const string FUNCTION_EXTRA_BANDS = "getExtraBands";
        public const string FUNCTION_EXTRA_TABS = "getExtraTabs";
        public const string FUNCTION_BUTTON_POSITIONS = "getScriptButtonPositions";

        private readonly WorkspaceAdapter m_workspace;
        /// <summary>
        /// A single cookie store is shared with the workspace adapter and exposed to every engine,
        /// so values one script writes are visible to all the others.
        /// </summary>
        private readonly CookieDictionary m_cookies = new CookieDictionary();
        private readonly ObjectDictionary m_objects = new ObjectDictionary();
        private readonly JintCache m_cache;
        /// <summary>
        /// Holds only the engines whose file compiled. Events and calls go through them in compile
        /// order.
        /// </summary>
        private readonly List<JintEngine> m_engines = new List<JintEngine>();
        private readonly List<JintCompileError> m_compileErrors = new List<JintCompileError>();

        public JintRuntime(IJavaScriptHost host, string[] scriptCodeArray)
            : this(host, JintFile.FromCodeArray(scriptCodeArray), null)
        {
        }

        public JintRuntime(IJavaScriptHost host, IEnumerable<JintFile> scriptFiles, JintCache cache = null)
        {
            Host = host;
            m_cache = cache;
            m_workspace = new WorkspaceAdapter(host, m_cookies);

            // A null file list gives a runtime with no engines. The ribbon event and the legacy
            // install still run and find no functions.
            foreach (JintFile scriptFile in scriptFiles ?? Enumerable.Empty<JintFile>())
            {
                JintEngine engine = new JintEngine(scriptFile);
                // Globals are set before compiling so that top-level script code can already use
                // them while it runs.
                PopulateGlobals(engine);

                // A cache supplies the compiler; without one a fresh compiler is built for each
                // file.
                JintCompiler compiler = cache != null ? cache.GetCompiler() : new JintCompiler(cache);
                try
                {
                    compiler.Compile(scriptFile, engine);
                    m_engines.Add(engine);
                }
                catch (Exception ex)
                {
                    // A failed file is left out of m_engines, so no event, call or ribbon function
                    // ever reaches it.
                    m_compileErrors.Add(BuildCompileError(scriptFile, ex));
                    if (log.IsWarnEnabled)
                        log.Warn("Error compiling JavaClient script " + scriptFile.Name, ex);
                }
            }

            // Fires only after every file is compiled, so each script's ribbon handler runs once
            // every engine exists.
            FireEvent(EVENT_INSTALL_RIBBON);
            InstallLegacyRibbonDefinitions();
        }

        public IJavaScriptHost Host { get; }

        public CookieDictionary Cookies => m_cookies;

        public ObjectDictionary GlobalObjects => m_objects;

        /// <summary>
        /// Returns a new array on each read, so callers cannot change the engine list itself.
        /// </summary>
        public JintEngine[] Engines => m_engines.ToArray();

        public JintCompileError[] CompileErrors => m_compileErrors.ToArray();

        /// <summary>
        /// Returns at most one function per engine, in compile order, and skips engines that do not
        /// define the name.
        /// </summary>
        public JintFunction[] GetFunctions(string functionName)
        {
            return m_engines
                .Select(engine => engine.GetFunction(functionName))
                .Where(function => function != null)
                .ToArray();
        }

        /// <summary>
        /// Only the first engine that defines the name is called. Null is returned when none does,
        /// which RunScript reports as 0.
        /// </summary>
        public object CallFunction(string functionName, params object[] args)
        {
            JintFunction function = GetFunctions(functionName).FirstOrDefault();
            return function != null ? function.Invoke(args) : null;
        }

        public object CallGlobalFunction(string functionName, params object[] args)
        {
            return FireEvent(functionName, args);
        }

        /// <summary>
        /// Calls the handler in every engine, then the workspace's local listeners. A null or
        /// negative result never replaces an earlier one, so the last positive or non-numeric
        /// result wins. For example, results 1, -1 and null give 1. Null comes back when nothing
        /// answers.
        /// </summary>
        public object FireEvent(string eventName, params object[] args)
        {
            object lastResult = null;
            foreach (JintEngine engine in m_engines)
            {
                JintFunction function = engine.GetFunction(eventName);
                if (function != null)
                {
                    object result = function.Invoke(args);
                    // Negative numbers are skipped so that an error code from one handler does not
                    // hide a valid result from another.
                    if (!IsNegativeNumber(result) && result != null)
                        lastResult = result;
                }
            }

            // For example, "eloPreviewDone" becomes "PreviewDone". A name without the prefix
            // passes through unchanged.
            string localEventName = eventName != null && eventName.StartsWith("elo", StringComparison.Ordinal)
                ? eventName.Substring(3)
                : eventName;

            foreach (object result in m_workspace.FireLocalEvent(localEventName, args))
            {
                if (!IsNegativeNumber(result) && result != null)
                    lastResult = result;
            }

            return lastResult;
        }

        /// <summary>
        /// Returns 0 when the function is missing or returns null, and -1 when parsing, the call or
        /// the integer conversion throws. A double result is converted to the nearest int, ties to
        /// even.
        /// </summary>
        public int RunScript(string scriptName)
        {
            try
            {
                Tuple<string, object[]> parsed = ParseScriptName(scriptName);
                object result = CallFunction(parsed.Item1, parsed.Item2);
                return result == null ? 0 : Convert.ToInt32(result);
            }
            catch (Exception ex)
            {
                if (log.IsErrorEnabled)
                    log.Error("Error running script " + scriptName + ": ", ex);
                return -1;
            }
        }

        public string GetCookie(string name)
        {
            return m_cookies.get(name);
        }

        public void SetCookie(string name, string value)
        {
            m_cookies.put(name, value);
        }

        /// <summary>
        /// Passing null removes the entry, so scripts never see a key with a null value.
        /// </summary>
        public void SetObject(string name, object value)
        {
            if (value == null)
                m_objects.Remove(name);
            else
                m_objects[name] = value;
        }

        internal static JsValue[] ToJsValues(Engine engine, params object[] values)
        {
            // A null argument array becomes an empty array rather than a single null argument.
            return (values ?? new object[0]).Select(value => ToJsValue(engine, value)).ToArray();
        }

        /// <summary>
        /// All .NET numbers become JS doubles. A long beyond 2^53 loses precision, for example
        /// 9007199254740993 becomes 9007199254740992. Other objects are wrapped for the given engine.
        /// </summary>
        internal static JsValue ToJsValue(Engine engine, object value)
        {
            if (value == null)
                return JsValue.Null;

            // Values that are already JS values pass through first, so they are never wrapped a
            // second time.
            JsValue jsValue = value as JsValue;
            if (jsValue != null)
                return jsValue;

            string text = value as string;
            if (text != null)
                return new JsValue(text);

            if (value is bool)
                return new JsValue((bool)value);

            if (value is int)
                return new JsValue((int)value);

            if (value is long)
                return new JsValue((long)value);

            if (value is float)
                return new JsValue((float)value);

            if (value is double)
                return new JsValue((double)value);

            // The decimal goes through double, so digits beyond double precision are rounded away.
            if (value is decimal)
                return new JsValue((double)(decimal)value);

            return JsValue.FromObject(engine, value);
        }

        /// <summary>
        /// Builds a new ribbon adapter and intray collection for each engine, while the cookie,
        /// object and workspace instances are shared. Order matters: every global, including the ix
        /// aliases, must exist before the bootstrap runs, because it reads ixConnect straight away
        /// and calls __javaRuntime and __JavaFile later.
        /// </summary>
        private void PopulateGlobals(JintEngine engine)
        {
            RibbonAdapter ribbon = new RibbonAdapter(new ECMRibbonHost(Host?.Ribbon, m_cache));
            IntraysCollection intrays = new IntraysCollection(Host);

            dynamic packages = new VirtualObject();
            // Packages and its "de" root give scripts Java-style dotted access such as
            // de.elo.client.scripting.constants.CONSTANTS.DIALOG_ICON.QUESTION, which yields 0.
            packages.AddPropertyPath("de.elo.client.scripting.constants.CONSTANTS.DIALOG_ICON.QUESTION", 0);
            packages.AddPropertyPath("de.elo.client.scripting.constants.CONSTANTS.DIALOG_ICON.EXCLAMATION", 1);
            ExportIxTypes(packages, engine);

            // The keys compare case-insensitively, so two keys differing only in case would make
            // this initializer throw.
            Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.CurrentCultureIgnoreCase)
            {
                ["log"] = new LogFacade(),
                ["console"] = new LogFacade(),
                ["cookies"] = m_cookies,
                ["cookies2"] = m_cookies,
                ["workspace"] = m_workspace,
                ["archive"] = new ArchiveAdapter(Host),
                ["utils"] = new UtilsAdapter(m_cache),
                ["myelo"] = new MyEloAdapter(),
                ["preview"] = new PreviewAdapter(),
                ["ribbon"] = ribbon,
                ["indexDialog"] = new IndexDialogAdapter(this),
                ["intrays"] = intrays,
                ["intray"] = intrays.getActive(),
                ["sideBarVersion"] = "1.0",
                ["ecmCommanderVersion"] = typeof(JintRuntime).Assembly.GetName().Version.ToString(),
                ["isDDI"] = true,
                ["globalObjects"] = m_objects,
                ["textResources"] = m_cache?.TextResources ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase),
                ["translations"] = m_cache?.Translations ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase),
                ["i18n"] = new TranslationAdapter(m_cache),
                ["Packages"] = packages,
                ["de"] = packages.get("de"),
                ["ConcurrentHashMap"] = typeof(ConcurrentHashMap),
                ["SingleInstance"] = typeof(SingleInstance),
                ["JavaString"] = typeof(JavaString)
            };

            if (Host?.IxWrapper != null)
                values["ixWrapper"] = Host.IxWrapper;
            // The same connection is published under several names so that scripts written against
            // any of them resolve to one object.
            if (Host?.IxConnection != null)
            {
                values["ix"] = Host.IxConnection;
                values["ix2"] = Host.IxConnection;
                values["ixc"] = Host.IxConnection;
                values["ixConnect"] = Host.IxConnection;
                values["public"] = Host.IxConnection;
                values["ixPublic"] = Host.IxConnection;
                values["ixConnectPublic"] = Host.IxConnection;
            }
            if (Host?.ClientInfo != null)
                values["clientInfo"] = Host.ClientInfo;

            foreach (KeyValuePair<string, object> item in values)
                engine.SetValue(item.Key, item.Value);

            // With no cache, translate returns the key itself, so "btn.ok" comes back as "btn.ok".
            engine.SetValue("translate", new Func<string, string>(key => m_cache == null ? key : m_cache.Translate(key)));
            engine.SetValue("__javaRuntime", new JavaRuntimeAdapter());
            engine.SetValue("__JavaFile", new Func<string, JavaFileAdapter>(path => new JavaFileAdapter(path)));
            engine.Execute(BuildCompatibilityBootstrap());
            // The IX types are set last, so a type whose name matches an earlier global replaces
            // that global in this engine.
            ExportIxTypes(engine);
        }

        private static string BuildCompatibilityBootstrap()
        {
            // Each declaration keeps any value already present under the same global name and only
            // supplies a fallback otherwise. ixConnectAdmin falls back to ixConnect, or stays
            // undefined when no connection was published. The java shim answers getProperty with
            // fixed strings, makes Class.forName throw, and routes Runtime.getRuntime and File to
            // the injected adapters.
            return @"
var globalScope = (typeof globalScope !== 'undefined') ? globalScope : { disableGlobalScope: true, $instances: {}, $classes: {}, $dependencies: [], $watchers: {} };
var sol = (typeof sol !== 'undefined') ? sol : {};
var importPackage = (typeof importPackage !== 'undefined') ? importPackage : function () {};
var EActionType = (typeof EActionType !== 'undefined') ? EActionType : {
  ACTION: 'ACTION',
  SIMPLE_ACTION: 'SIMPLE_ACTION',
  ADVANCED_ACTION: 'ADVANCED_ACTION',
  WORKFLOW: 'WORKFLOW',
  DIALOG: 'DIALOG',
  CUSTOMMESSAGE: 'CUSTOMMESSAGE'
};
var ixConnectAdmin = (typeof ixConnectAdmin !== 'undefined') ? ixConnectAdmin : (typeof ixConnect !== 'undefined') ? ixConnect : undefined;
var java = (typeof java !== 'undefined') ? java : {
  lang: {
    System: {
      getProperty: function (name) {
        if (name === 'java.runtime.version') { return 'ECMCommander'; }
        if (name === 'sun.arch.data.model') { return '64'; }
        if (name === 'user.home') { return ''; }
        if (name === 'java.io.tmpdir') { return ''; }
        return '';
      }
    },
    Class: {
      forName: function () { throw 'Class not available'; }
    },
    Runtime: {
      getRuntime: function () { return __javaRuntime; }
    }
  },
  io: {
    File: function (path) { return __JavaFile(path); }
  }
};
";
        }

        private static void ExportIxTypes(JintEngine engine)
        {
            foreach (Type type in typeof(IXConnection).Assembly.GetExportedTypes())
            {
                engine.SetValue(type.Name, type);
            }
        }

        /// <summary>
        /// Every type is placed under the single package path returned below, together with a type
        /// reference bound to this engine, so for example IXConnection becomes
        /// de.elo.ix.client.IXConnection.
        /// </summary>
        private static void ExportIxTypes(VirtualObject packages, JintEngine engine)
        {
            foreach (Type type in typeof(IXConnection).Assembly.GetExportedTypes())
            {
                string packagePath = JavaNamespaceFromClrNamespace(type.Namespace);
                packages.AddPropertyPath(packagePath + "." + type.Name, TypeReference.CreateTypeReference(engine.Engine, type));
            }
        }

        private static string JavaNamespaceFromClrNamespace(string clrNamespace)
        {
            return "de.elo.ix.client";
        }

        /// <summary>
        /// Mode is the index into functionNames: 0 builds tabs, 1 bands and 2 positioned buttons.
        /// An error from one function is logged and skips the rest of that function's string, but
        /// the other functions still run.
        /// </summary>
        private void InstallLegacyRibbonDefinitions()
        {
            string[] functionNames = { FUNCTION_EXTRA_TABS, FUNCTION_EXTRA_BANDS, FUNCTION_BUTTON_POSITIONS };
            for (int mode = 0; mode < functionNames.Length; mode++)
            {
                foreach (JintFunction function in GetFunctions(functionNames[mode]))
                {
                    try
                    {
                        InstallLegacyRibbonDefinition(function, mode);
                    }
                    catch (Exception ex)
                    {
                        if (log.IsWarnEnabled)
                            log.Warn("Error installing legacy ribbon definition from " + functionNames[mode], ex);
                    }
                }
            }

            // The source-scan step keeps its own set of installed ids. Buttons already added from
            // getScriptButtonPositions in mode 2 are not in that set.
            InstallDiscoveredLegacyScriptButtons();
        }

        private void InstallLegacyRibbonDefinition(JintFunction function, int mode)
        {
            // A failure of the function itself is logged here and leaves raw null, so the method
            // returns without adding anything.
            object raw = null;
            try
            {
                raw = function.Invoke();
            }
            catch (Exception ex)
            {
                if (log.IsWarnEnabled)
                    log.Warn("Error invoking legacy ribbon definition " + function.FunctionName, ex);
            }

            string definition = raw as string;
            if (string.IsNullOrEmpty(definition))
                return;

            RibbonAdapter target = new RibbonAdapter(new ECMRibbonHost(Host?.Ribbon, m_cache));
            // Commands are separated by ';' and fields by ','. A trailing ';' or any command with
            // too few fields is skipped by the length checks. A non-numeric id field throws out of
            // this method.
            foreach (string command in definition.Split(';'))
            {
                string[] parts = command.Split(',');
                // For example, "5,MyTab" calls addTab(5, null, "MyTab") and "5,MyTab,X" passes "X"
                // as the middle argument.
                if (mode == 0 && parts.Length >= 2)
                    target.addTab(Convert.ToInt32(parts[0]), parts.Length >= 3 ? parts[2] : null, parts[1]);
                else if (mode == 1 && parts.Length >= 3)
                    target.addBand(parts[0], Convert.ToInt32(parts[1]), parts[2]);
                else if (mode == 2 && parts.Length >= 3)
                {
                    // For example, "7,archive,export,20" adds button "7" to archive/export with
                    // priority 20, wired to eloScriptButton7Start, getScriptButton7Name and
                    // getScriptButton7Tooltip in the same engine.
                    int buttonId = Convert.ToInt32(parts[0]);
                    RibbonScriptButton button = target.addButton(parts[1], parts[2], buttonId.ToString());
                    JintFunction callbackFunction = function.Engine.GetFunction("eloScriptButton" + buttonId + "Start");
                    JintFunction nameFunction = function.Engine.GetFunction("getScriptButton" + buttonId + "Name");
                    JintFunction tooltipFunction = function.Engine.GetFunction("getScriptButton" + buttonId + "Tooltip");

                    if (parts.Length >= 4)
                        button.priority = Convert.ToInt32(parts[3]);
                    if (callbackFunction != null)
                        button.setCallback(function.Engine.Engine.GetValue(callbackFunction.FunctionName), JsValue.FromObject(function.Engine.Engine, button));
                    if (nameFunction != null)
                        button.title = nameFunction.InvokeAsString();
                    if (tooltipFunction != null)
                        button.tooltip = tooltipFunction.InvokeAsString();
                    // If there is no name function, or it returns empty, the title falls back to
                    // "Button7" for id 7.
                    if (nameFunction == null || string.IsNullOrEmpty(button.title))
                        button.title = "Button" + buttonId;
                    button.setIcon("ScriptButton" + buttonId);
                }
            }
        }

        /// <summary>
        /// Finds each "function eloScriptButtonNStart(" in the source text and installs that button
        /// once across all engines, in the first engine where it appears.
        /// </summary>
        private void InstallDiscoveredLegacyScriptButtons()
        {
            HashSet<string> installed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (JintEngine engine in m_engines)
            {
                string scriptCode = engine.ScriptFile?.ScriptCode ?? string.Empty;
                foreach (Match match in Regex.Matches(scriptCode, @"function\s+eloScriptButton(\d+)Start\s*\(", RegexOptions.CultureInvariant))
                {
                    string buttonId = match.Groups[1].Value;
                    // A duplicate id in a later engine or later in the same file is skipped here,
                    // so the first definition wins.
                    if (!installed.Add(buttonId))
                        continue;

                    JintFunction callback = engine.GetFunction("eloScriptButton" + buttonId + "Start");
                    // The regex can match text that never became a function, such as text inside a
                    // comment or string, so the engine lookup decides.
                    if (callback == null)
                        continue;
                    // These defaults apply unless a matching positions entry is found. The
                    // positions function is called again for each button.
                    string tabId = "archive";
                    string bandId = "export";

                    string positionsText = SafeInvokeString(engine.GetFunction(FUNCTION_BUTTON_POSITIONS));
                    if (!string.IsNullOrEmpty(positionsText))
                    {
                        // The first entry whose id field matches is used. For example,
                        // "12,start,tools" places button 12 on start/tools. An entry with fewer
                        // than three fields is ignored.
                        string[] position = positionsText.Split(';')
                            .Select(entry => entry.Split(','))
                            .FirstOrDefault(fields => fields.Length >= 3 && string.Equals(fields[0], buttonId, StringComparison.OrdinalIgnoreCase));
                        if (position != null && position.Length >= 3)
                        {
                            tabId = position[1];
                            bandId = position[2];
                        }
                    }

                    InstallLegacyScriptButton(engine, buttonId, tabId, bandId);
                }
            }
        }

        /// <summary>
        /// Name and tooltip functions are called through SafeInvokeString, so a throwing one leaves
        /// the default title or an empty tooltip instead of aborting the install.
        /// </summary>
        private void InstallLegacyScriptButton(JintEngine engine, string buttonId, string tabId, string bandId)
        {
            RibbonAdapter target = new RibbonAdapter(new ECMRibbonHost(Host?.Ribbon, m_cache));
            RibbonScriptButton button = target.addButton(tabId, bandId, buttonId);
            JintFunction callbackFunction = engine.GetFunction("eloScriptButton" + buttonId + "Start");
            JintFunction nameFunction = engine.GetFunction("getScriptButton" + buttonId + "Name");
            JintFunction tooltipFunction = engine.GetFunction("getScriptButton" + buttonId + "Tooltip");

            if (callbackFunction != null)
                button.setCallback(engine.Engine.GetValue(callbackFunction.FunctionName), JsValue.FromObject(engine.Engine, button));

            string buttonName = SafeInvokeString(nameFunction);
            string buttonTooltip = SafeInvokeString(tooltipFunction);
            if (!string.IsNullOrEmpty(buttonName))
                button.title = buttonName;
            if (!string.IsNullOrEmpty(buttonTooltip))
                button.tooltip = buttonTooltip;
            if (string.IsNullOrEmpty(buttonName))
                button.title = "Button" + buttonId;
            button.setIcon("ScriptButton" + buttonId);

            if (log.IsInfoEnabled)
                log.Info("Installed JavaClient script button " + buttonId + " on " + tabId + "/" + bandId + " from " + engine.ScriptFile?.Name + ".");
        }

        /// <summary>
        /// Returns null both for a missing function and for one that throws, so callers treat both
        /// cases the same way.
        /// </summary>
        private static string SafeInvokeString(JintFunction function)
        {
            if (function == null)
                return null;
            try
            {
                return function.InvokeAsString();
            }
            catch (Exception ex)
            {
                if (log.IsDebugEnabled)
                    log.Debug("Error invoking JavaClient script function " + function.FunctionName + ".", ex);
                return null;
            }
        }

        /// <summary>
        /// Splits a call text into a function name and literal arguments. "JS.foo" maps to
        /// "fromVBS_foo", and "foo()" or "foo;" map to "foo" with no arguments. For example,
        /// "doIt('a, b', 2, -3.5);" gives doIt with "a, b", 2 and -3.5.
        /// </summary>
        private static Tuple<string, object[]> ParseScriptName(string scriptName)
        {
            scriptName = (scriptName ?? string.Empty).Trim().TrimEnd(';');
            if (scriptName.EndsWith("()", StringComparison.Ordinal))
                scriptName = scriptName.Substring(0, scriptName.Length - 2);

            if (!scriptName.Contains("("))
                return Tuple.Create(scriptName.StartsWith("JS.", StringComparison.Ordinal) ? "fromVBS_" + scriptName.Substring(3) : scriptName, new object[0]);

            Match match = Regex.Match(scriptName, @"^([\w\.]+)\((.*)\)$");
            // Text that has parentheses but no valid name, or anything after the closing one, is
            // used as the whole function name with no arguments.
            if (!match.Success)
                return Tuple.Create(scriptName, new object[0]);

            string function = match.Groups[1].Value;
            string argumentText = match.Groups[2].Value;
            List<object> arguments = new List<object>();
            // Only quoted strings and numbers are picked up. Bare words such as identifiers or
            // true are dropped, and quoted text keeps commas because the quotes are matched
            // lazily.
            foreach (Match argument in Regex.Matches(argumentText, @"'.*?'|"".*?""|-?\d+(\.\d+)?"))
            {
                string value = argument.Value;
                if ((value.StartsWith("'") && value.EndsWith("'")) || (value.StartsWith("\"") && value.EndsWith("\"")))
                    arguments.Add(value.Substring(1, value.Length - 2));
                else if (value.Contains("."))
                    arguments.Add(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                else
                    arguments.Add(Convert.ToInt32(value, CultureInfo.InvariantCulture));
            }

            return Tuple.Create(function, arguments.ToArray());
        }

        private static JintCompileError BuildCompileError(JintFile script, Exception ex)
        {
            JintCompileError err = new JintCompileError
            {
                ScriptName = script.Name,
                ObjectId = script.ObjectId,
                Message = ex.Message,
                ExceptionText = ex.ToString(),
                Category = ClassifyCompileError(ex)
            };
            // Line and column are filled only for parser errors. Runtime failures during
            // compilation leave them at their defaults.
            Jint.Parser.ParserException parserEx = ex as Jint.Parser.ParserException;
            if (parserEx != null)
            {
                err.Line = parserEx.LineNumber;
                err.Column = parserEx.Column;
            }
            return err;
        }

        /// <summary>
        /// Sorts errors by case-insensitive substring matches on the message, checked in order, so
        /// "x is not defined" becomes ReferenceMissing and a message containing "ambiguous" becomes
        /// ClrOverloadMismatch.
        /// </summary>
        private static JintCompileErrorCategory ClassifyCompileError(Exception ex)
        {
            if (ex is Jint.Parser.ParserException)
                return JintCompileErrorCategory.Syntax;
            string message = ex.Message ?? string.Empty;
            if (message.IndexOf("is undefined", StringComparison.OrdinalIgnoreCase) >= 0 ||
                message.IndexOf("is not defined", StringComparison.OrdinalIgnoreCase) >= 0)
                return JintCompileErrorCategory.ReferenceMissing;
            if (message.IndexOf("No public methods with the specified arguments", StringComparison.OrdinalIgnoreCase) >= 0 ||
                message.IndexOf("ambiguous", StringComparison.OrdinalIgnoreCase) >= 0)
                return JintCompileErrorCategory.ClrOverloadMismatch;
            return JintCompileErrorCategory.Other;
        }

        /// <summary>
        /// Any value Convert.ToDecimal accepts counts, including numeric strings such as "-1".
        /// Values it cannot convert, such as objects, NaN or text, count as not negative.
        /// </summary>
        private static bool IsNegativeNumber(object value)
        {
            if (value == null) return false;
            try { return Convert.ToDecimal(value) < 0m; }
            catch { return false; }
        }
    }
}
