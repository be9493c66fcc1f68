using System.Reflection;
using System.Runtime.InteropServices;

// Allgemeine Informationen über eine Assembly werden über die folgenden
// Attribute gesteuert. Das Info-Fenster zeigt Titel, Produkt und Version.
[assembly: AssemblyTitle("DATEV Datenexport Buchungsdaten Veltalix")]
[assembly: AssemblyDescription("Export der Buchungsdaten aus LODAS und Lohn und Gehalt in die Veltalix-Upload-Datei")]
[assembly: AssemblyProduct("DATEV Datenexport Buchungsdaten Veltalix")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
