/*
 * Resolves the project's script assemblies on first read and caches each in a static field, so
 * later reads skip the lookup; a null result is not stored and is looked up again. The framework
 * assembly is the one that defines GameSystem, and comparing it with Assembly-CSharp decides which
 * assembly holds the editor framework code.
 */
using System.Reflection;

using Melvezo;

namespace Melvezo {

public class UnityAssembly {
  private static Assembly scriptAssembly;
  public static Assembly Script {
    get => scriptAssembly ??
           (scriptAssembly = AssemblyEx.FindAssembly("Assembly-CSharp"));
  }

  private static Assembly editorScriptAssembly;
  public static Assembly EditorScript {
    get => editorScriptAssembly ??
           (editorScriptAssembly = AssemblyEx.FindAssembly("Assembly-CSharp-Editor"));
  }


  private static Assembly frameworkAssembly;
  public static Assembly Framework {
    get => frameworkAssembly ??
           (frameworkAssembly =
                Assembly.GetAssembly(typeof(GameSystem)));
  }

  private static Assembly editorFrameworkAssembly;
  public static Assembly EditorFramework {
    get {
      // A framework built as a plugin pairs with Assembly-CSharp-firstpass; otherwise the editor
      // framework is the Assembly-CSharp-Editor assembly.
      return editorFrameworkAssembly ??
             (editorFrameworkAssembly =
                  IsFrameworkInPlugin
                      ? AssemblyEx.FindAssembly("Assembly-CSharp-firstpass")
                      : EditorScript);
    }
  }

  /// <summary>
  /// True whenever the assembly holding GameSystem differs from Assembly-CSharp.
  /// </summary>
  public static bool IsFrameworkInPlugin { get => Framework != Script; }
}
} // namespace Melvezo
