/*
 * Two arrays of top-level elements, one per package, become schemas in one container. Each Add
 * relinks every schema, so Product's supplier reference finds the vendors Supplier table even
 * though vendors joins second. Printing runs after both adds, so the reference lines show the
 * cross-package target. Types are then resolved against this assembly before Product's fields are
 * written and read back through the members they bind to.
 */
using System;
using raksha;

namespace example {
    // Builds a schema of two packages, prints what code would be generated from, then binds one
    // message to its data class.
    class Program {
        static FieldElement Field(string name, FieldType type, FieldContract contract, string table = null) {
            return new FieldElement { name = name, type = type, contract = contract, table = table };
        }

        /// <summary>
        /// A table is a repeated embedded field whose index is named field plus "By" plus key. For
        /// example, products on id gives productsByid, the index property that a reference into
        /// that table uses.
        /// </summary>
        static FieldElement Table(string name, string table, string key) {
            var field = Field(name, FieldType.Embedded, FieldContract.Repeated, table);
            field.AddIndex(new IndexField { name = name + "By" + key, fields = new[] { key } });
            return field;
        }

        static void Main() {
            // tablePackage sends the link to the vendors schema; without a shared container this
            // reference gets no table type.
            var supplier = Field("supplier", FieldType.Reference, FieldContract.Required, "Supplier");
            supplier.tablePackage = "vendors";
            var discount = Field("discount", FieldType.Float, FieldContract.Optional);
            discount.defaultValue = "0.5";
            var store = new[] {
                new TopLevelElement { package = new PackageElement { name = "store", containerName = "StoreDatabase" } },
                new TopLevelElement { message = new MessageElement { name = "StoreDatabase", fields = new[] { Table("products", "Product", "id"), Table("shelves", "Shelf", "id") } } },
                new TopLevelElement { message = new MessageElement { name = "Product", fields = new[] {
                    Field("id", FieldType.Int32, FieldContract.Required), Field("name", FieldType.String, FieldContract.Required),
                    Field("shelf", FieldType.Reference, FieldContract.Required, "Shelf"), supplier,
                    Field("addedOn", FieldType.DateTime, FieldContract.Required), discount,
                    Field("colour", FieldType.Enumeration, FieldContract.Required, "Colour") } } },
                new TopLevelElement { message = new MessageElement { name = "Shelf", fields = new[] { Field("id", FieldType.Int32, FieldContract.Required) } } },
                new TopLevelElement { enumeration = new EnumElement { name = "Colour" } }
            };
            // Supplier names code as its primary key, so references to it are keyed by a String,
            // matching supplier_id below.
            var vendors = new[] {
                new TopLevelElement { package = new PackageElement { name = "vendors", containerName = "VendorDatabase" } },
                new TopLevelElement { message = new MessageElement { name = "VendorDatabase", fields = new[] { Table("suppliers", "Supplier", "code") } } },
                new TopLevelElement { message = new MessageElement { name = "Supplier", primaryKey = "code", fields = new[] { Field("code", FieldType.String, FieldContract.Required) } } }
            };
            var container = new SchemaContainer();
            container.Add(new SuperSchema(store));
            container.Add(new SuperSchema(vendors));

            foreach (var element in store) Print(element);
            foreach (var element in vendors) Print(element);

            // With throwIfMissing false, elements that have no class here, such as StoreDatabase
            // or the vendors messages, keep a null type instead of throwing.
            container.ResolveTypes(typeof(Program).Assembly, false);
            var product = new store.Product();
            // store[2] is the Product element, whose fields come back in declared order. The
            // values array follows that order: shelf takes "3", supplier "ACME", addedOn
            // "1700000000000" and colour "1". An array shorter than the fields would throw on the
            // index.
            var fields = store[2].message.GetAllFields();
            var values = new[] { "1", "Lamp", "3", "ACME", "1700000000000", "2", "1" };
            // Each string is converted to the bound member's type, for example "3" into the int
            // shelf_id.
            for (int i = 0; i < fields.Length; i++) fields[i].csSetValue(product, values[i]);
            foreach (var field in fields) Console.WriteLine("store.Product." + field.field.Name + " = " + field.csGetValue(product));
        }

        static void Print(TopLevelElement element) {
            Console.WriteLine(element.GetFilename());
            if (element.message == null) return;
            foreach (var field in element.message.GetAllFields()) {
                Console.WriteLine("  " + field.scalaName + ": " + field.scalaBuilderType + " = " + field.scalaDefaultValue + " (" + field.scalaWireFieldType + ")");
                // Only references print a second line: root database, table index, target type and
                // key type, plus "foreign" when the table is in another package, as supplier's is.
                if (field.IsReference)
                    Console.WriteLine("    -> " + field.scalaReferenceRoot + "." + field.scalaReferenceIndexProperty + " of " + field.scalaReferenceType + " by " + field.scalaReferenceKeyType + (field.isTableForeign ? ", foreign" : ""));
            }
        }
    }
}

namespace store {
    // The data class that the message store.Product binds to.
    public class Product {
        public int id;
        public string name;
        /// <summary>
        /// A reference binds to its name plus _id, here shelf.
        /// </summary>
        public int shelf_id;
        public string supplier_id;
        /// <summary>
        /// A DateTime field binds to its name plus Msecs, holding milliseconds as a long.
        /// </summary>
        public long addedOnMsecs;
        public float? discount;
        public int colour;
    }
}
