using System.Reflection;
using System.Runtime.InteropServices;

// 組件的一般資訊是由下列的屬性集控制。
// 變更這些屬性的值即可修改組件的相關
// 資訊。

[assembly: AssemblyTitle("GA58 Firmware Updater")]
[assembly: AssemblyDescription("Customized Software-defined firmware updater")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany(".Norremex.")]
[assembly: AssemblyProduct("GA58 Firmware Updater")]
[assembly: AssemblyCopyright("Copyright © 2017~2024 Norremex")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: ComVisible(false)]
[assembly: Guid("f0134e64-f4d6-4530-919d-5e54ae1ccf5d")]

// 組件的版本資訊是由下列四項值構成:
//
//      主要版本
//      次要版本
//      組建編號
//      修訂編號
//
[assembly: AssemblyVersion("1.0.19.0")]
[assembly: AssemblyFileVersion("1.0.19.0")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("GA58.Tests")]
[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.norremex.example/winfx/2016/xaml/presentation", "Norremex.GA58")]
