/*
 * Holds one script's source and the results of compiling it: the rewritten code, the includes
 * already compiled for it, and the packages it imports.
 */
using System.Collections.Generic;

namespace ECMCommander.Scripting.JavaClient
{
    public class JintFile
    {
        /// <summary>
        /// Names are made from the array index, e.g. "ScriptFile0.js". A null array gives an empty
        /// array.
        /// </summary>
        public static JintFile[] FromCodeArray(string[] scriptCodes)
        {
            var files = new List<JintFile>();
            if (scriptCodes == null)
                return files.ToArray();

            for (int i = 0; i < scriptCodes.Length; i++)
            {
                files.Add(new JintFile
                {
                    Name = "ScriptFile" + i + ".js",
                    ScriptCode = scriptCodes[i]
                });
            }

            return files.ToArray();
        }

        public string MD5 { get; set; }
        public string Name { get; set; }
        public string ObjectId { get; set; }
        public string ScriptCode { get; set; }
        public string CompiledCode { get; set; }
        public List<string> IncludedFiles { get; set; } = new List<string>();
        public List<string> ImportedPackages { get; } = new List<string>();

        public override string ToString()
        {
            return Name;
        }
    }
}
