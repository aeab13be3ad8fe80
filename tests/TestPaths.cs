/*
 * Derives the repository root and build configuration from this test assembly's output folder, so
 * tests locate other projects' builds under part/bin/CONFIGURATION/framework.
 */
using System;
using System.IO;

namespace Albeno.Tests
{
    /// <summary>Where the built programs lie, seen from this test assembly (tests/bin/CONFIGURATION/net48).</summary>
    static class TestPaths
    {
        static readonly DirectoryInfo Output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        public static readonly string Configuration = Output.Parent.Name;
        /// <summary>
        /// Four levels up: net48, CONFIGURATION, bin, tests, leaving the repository root.
        /// </summary>
        public static readonly string Repo = Output.Parent.Parent.Parent.Parent.FullName;

        /// <summary>
        /// For example, Built("005_AlbenoFiscal") under Debug gives
        /// Repo/005_AlbenoFiscal/bin/Debug/net48.
        /// </summary>
        public static string Built(string part, string framework = "net48") => Path.Combine(Repo, part, "bin", Configuration, framework);
    }
}
