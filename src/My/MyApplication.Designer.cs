#pragma warning disable 1591

namespace FolderShare.My {
    /// <summary>Modul zur Steuerung der Programmausführung</summary>
    /// <seealso cref="Microsoft.VisualBasic.ApplicationServices.ConsoleApplicationBase" />
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "11.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal class MyApplication : global::Microsoft.VisualBasic.ApplicationServices.ConsoleApplicationBase {
    }
}

#pragma warning restore 1591
