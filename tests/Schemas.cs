using System.Collections.Generic;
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

        public static FieldElement Field(string name, FieldType type, FieldContract contract = FieldContract.Required, string table = null, object defaultValue = null) {
            return new FieldElement { name = name, type = type, contract = contract, table = table, defaultValue = defaultValue };
        }

        /// <summary>A table of the root message, with an index on indexedField where one is named.</summary>
        public static FieldElement Table(string name, string table, string indexedField) {
            var field = Field(name, FieldType.Embedded, FieldContract.Repeated, table);
            if (indexedField != null) field.AddIndex(new IndexField { name = name + "By" + indexedField, fields = new[] { indexedField } });
            return field;
        }

        /// <summary>
        /// Package "shop": the root ShopDatabase holds items (indexed by their Int32 id), parts
        /// (indexed by their String code) and bins (indexed by a label, not by their id); Item has an
        /// id and the given fields.
        /// </summary>
        public static SuperSchema Shop(params FieldElement[] itemFields) {
            var fields = new List<FieldElement> { Field("id", FieldType.Int32) };
            fields.AddRange(itemFields);
            var part = new MessageElement { name = "Part", primaryKey = "code", fields = new[] { Field("code", FieldType.String) } };
            return new SuperSchema(new[] {
                Package("shop", "ShopDatabase"),
                Message("ShopDatabase", Table("items", "Item", "id"), Table("parts", "Part", "code"), Table("bins", "Bin", "label")),
                Message("Item", fields.ToArray()),
                new TopLevelElement { message = part },
                Message("Bin", Field("id", FieldType.Int32)),
                Enumeration("Colour")
            });
        }
    }
}
