using System.Reflection;

[assembly: AssemblyTitle("Mivotor.Common")]
[assembly: AssemblyCompany("Mivotor")]
