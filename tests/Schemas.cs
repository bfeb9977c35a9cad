using raksha;

namespace raksha.Tests {
    /// <summary>Builds the top-level elements of a test schema, as a schema file gives them.</summary>
    static class Schemas {
        public static TopLevelElement Package(string name, string containerName) {
            return new TopLevelElement { package = new PackageElement { name = name, containerName = containerName } };
        }

        public static TopLevelElement Message(string name, params FieldElement[] fields) {
            return new TopLevelElement { message = new MessageElement { name = name, fields = fields } };
        }

        public static TopLevelElement Enumeration(string name) {
            return new TopLevelElement { enumeration = new EnumElement { name = name } };
        }
    }
}
