using System;
using System.Collections.Generic;
using System.Reflection;

namespace raksha {
    /// <summary>
    /// The schema of one package: its messages and enumerations, linked to each other and, through
    /// the container, to the schemas of other packages.
    /// </summary>
    public class SuperSchema {
        internal PackageElement package = null;
        internal MessageElement[] messages = new MessageElement[0];
        internal EnumElement[] enumerations = new EnumElement[0];

        public SchemaContainer Container { get; internal set; }

        public SuperSchema(IEnumerable<TopLevelElement> elements) {
            foreach (var element in elements) {
                if (element.package != null) package = element.package;
                if (element.message != null) Utils.AddToArray(ref messages, element.message);
                if (element.enumeration != null) Utils.AddToArray(ref enumerations, element.enumeration);
            }
            foreach (var message in messages) {
                message.schema = this;
                message.package = package;
            }
            foreach (var enumeration in enumerations) {
                enumeration.schema = this;
                enumeration.package = package;
            }
            LinkFields();
        }

        internal void LinkFields() {
            foreach (var message in messages) {
                LinkFields(message, message.fields);
                if (message.oneOf != null) LinkFields(message, message.oneOf);
            }
        }

        private void LinkFields(MessageElement message, FieldElement[] fields) {
            foreach (var field in fields) {
                field.Parent = message;
                if (string.IsNullOrEmpty(field.table)) continue;
                var schema = SchemaOf(field.tablePackage);
                if (schema == null) continue;
                TypeElement tableType = schema.GetMessage(field.table, null);
                field.tableType = tableType ?? Array.Find(schema.enumerations, e => e.name == field.table);
            }
        }

        private SuperSchema SchemaOf(string packageName) {
            if (string.IsNullOrEmpty(packageName) || (package != null && package.name == packageName)) return this;
            return Container == null ? null : Array.Find(Container.schemas, s => s.package != null && s.package.name == packageName);
        }

        public MessageElement GetMessage(string name, string packageName) {
            var schema = SchemaOf(packageName);
            return schema == null ? null : Array.Find(schema.messages, m => m.name == name);
        }

        public MessageElement GetRootMessage() {
            return GetMessage(package.containerName, null);
        }
    }

    /// <summary>
    /// Holds the schemas of several packages, so that references, base classes and runtime types
    /// resolve across them.
    /// </summary>
    public class SchemaContainer {
        internal SuperSchema[] schemas = new SuperSchema[0];

        public void Add(SuperSchema schema) {
            schema.Container = this;
            Utils.AddToArray(ref schemas, schema);
            // Linked again, so a reference to a package added later resolves as well.
            foreach (var s in schemas) s.LinkFields();
        }

        /// <summary>
        /// Sets the type of every message and enumeration to the class named package + "." + name,
        /// found in assembly, or in every loaded assembly when it is null.
        /// </summary>
        public void ResolveTypes(Assembly assembly, bool throwIfMissing) {
            var assemblies = assembly != null ? new[] { assembly } : AppDomain.CurrentDomain.GetAssemblies();
            foreach (var schema in schemas) {
                foreach (var message in schema.messages) ResolveType(message, assemblies, throwIfMissing);
                foreach (var enumeration in schema.enumerations) ResolveType(enumeration, assemblies, throwIfMissing);
            }
        }

        private static void ResolveType(TypeElement element, Assembly[] assemblies, bool throwIfMissing) {
            var fullName = element.package == null || string.IsNullOrEmpty(element.package.name) ? element.name : element.package.name + "." + element.name;
            foreach (var assembly in assemblies) {
                var type = assembly.GetType(fullName);
                if (type != null) {
                    element.type = type;
                    return;
                }
            }
            if (throwIfMissing) throw new TypeLoadException("No class " + fullName + " for the schema's " + element.name);
        }
    }
}
