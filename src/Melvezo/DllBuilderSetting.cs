namespace Melvezo
{
    using System.IO;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    /// <summary>
    /// Settings for compiling sources into a library; the list fields start null and must be
    /// assigned before any Add method is called.
    /// </summary>
    public class DllBuilderSetting
    {
        /// <summary>
        /// Source folder which contains source files(*.cs)
        /// </summary>
        public System.Collections.Generic.List<string> SourceFolders = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Additional source files which should be included
        /// </summary>
        public System.Collections.Generic.List<string> SourceFiles = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Compliler defines
        /// </summary>
        public System.Collections.Generic.List<string> Defines = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Referenced dll files
        /// </summary>
        public System.Collections.Generic.List<string> References = new System.Collections.Generic.List<string>();

        /// <summary>
        /// (Optional) Generated in memory
        /// otherwise generated in file system path
        /// </summary>
        public bool GenerateInMemory ;

        /// <summary>
        /// Whether include debug symbol or not
        /// </summary>
        public bool IncludeDebugInfomation ;

        /// <summary>
        /// Whether enable unsafe block(pointer) option or not
        /// </summary>
        public bool UseUnsafeCode ;

        /// <summary>
        /// (Optional) Generated dll file output path
        /// </summary>
        public string OutputPath ;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetOutputPath(string outputPath)
        {
            // Paths are converted to the platform's separator form on the way in, so later users
            // can take them as stored.
            this.OutputPath = UnityPath.ToPlatformPath(outputPath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddSourceFolder(string sourceFolder)
        {
            this.SourceFolders.Add(UnityPath.ToPlatformPath(sourceFolder));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddSourceFile(string sourceFile)
        {
            this.SourceFiles.Add(UnityPath.ToPlatformPath(sourceFile));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddDefine(string define)
        {
            // Defines are symbols, not paths, so they are stored without conversion.
            this.Defines.Add(define);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddReference(string path)
        {
            this.References.Add(UnityPath.ToPlatformPath(path));
        }

        /// <summary>
        /// Add reference outside of assets folder
        /// This function should be called in EditorScript
        /// </summary>        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddReferenceInEngine(string path)
        {
            // Should be impl in editor scripts
            UnityEngine.Debug.LogWarning("DllBuilderSetting.AddReferenceInEngine(): Should only be called in Editor");
        }

        /// <summary>
        /// Add reference file in project folder
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddReferenceInProject(string path)
        {
            // Project-relative paths are stored as full paths rather than platform-converted
            // relative ones.
            this.References.Add(UnityPath.ProjectToFullPath(path));
        }

        /// <summary>
        /// Add reference file in library folder
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddReferenceInLibrary(string path)
        {
            // The Library folder sits beside Assets, so it is reached by going one level up from
            // the data path.
            var libraryPath = Path.Combine(UnityEngine.Application.dataPath, @"..\Library");
            this.References.Add(UnityPath.PlatformCombine(libraryPath, path));
        }

        /// <summary>
        /// Should only be called in editor
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddAllEngineReferences()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddAllDomainReferences()
        {
        }
    }
}
