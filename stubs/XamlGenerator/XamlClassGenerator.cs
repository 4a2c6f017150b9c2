// Stands in for Silverlight's XAML compiling, the build step that makes Ball.g.cs from Ball.xaml. For
// each .xaml with x:Class it makes the partial class: the root element as its base, an internal field
// for each x:Name, and InitializeComponent, which loads the XAML onto the instance and fills the fields.
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;

namespace XamlGenerator
{
    [Generator]
    public class XamlClassGenerator : IIncrementalGenerator
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider.Where(file => file.Path.EndsWith(".xaml"));
            var assemblyName = context.CompilationProvider.Select((compilation, cancel) => compilation.AssemblyName);
            context.RegisterSourceOutput(files.Combine(assemblyName), (output, pair) =>
            {
                XElement root = XElement.Parse(pair.Left.GetText().ToString());
                string fullName = (string)root.Attribute(X + "Class");
                if (fullName == null)
                {
                    return;
                }

                string fileName = Path.GetFileName(pair.Left.Path);
                XElement[] named = root.Descendants().Where(e => e.Attribute(X + "Name") != null).ToArray();
                int dot = fullName.LastIndexOf('.');
                var source = new StringBuilder();
                source.AppendLine("using System;\nusing System.Windows;\nusing System.Windows.Controls;\nusing System.Windows.Media;\nusing System.Windows.Media.Animation;\nusing System.Windows.Shapes;\n");
                source.AppendFormat("namespace {0}\n{{\n    partial class {1} : {2}\n    {{\n", fullName.Substring(0, dot), fullName.Substring(dot + 1), TypeName(root.Name));
                foreach (XElement element in named)
                {
                    source.AppendFormat("        internal {0} {1};\n", TypeName(element.Name), element.Attribute(X + "Name").Value);
                }

                source.AppendFormat("\n        public void InitializeComponent()\n        {{\n            Application.LoadComponent(this, new Uri(\"/{0};component/{1}\", UriKind.Relative));\n", pair.Right, fileName);
                foreach (XElement element in named)
                {
                    source.AppendFormat("            this.{1} = ({0})this.FindName(\"{1}\");\n", TypeName(element.Name), element.Attribute(X + "Name").Value);
                }

                source.Append("        }\n    }\n}\n");
                output.AddSource(fileName + ".g.cs", source.ToString());
            });
        }

        /// <summary>
        /// A clr-namespace element is named in full; the plug-in's own elements are found through the
        /// usings of the generated file.
        /// </summary>
        private static string TypeName(XName name)
        {
            string space = name.NamespaceName;
            return space.StartsWith("clr-namespace:") ? "global::" + space.Substring(14).Split(';')[0] + "." + name.LocalName : name.LocalName;
        }
    }
}
