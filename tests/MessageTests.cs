/*
 * Checks how a message gathers its fields, takes a Scala interface from a polymorphic base, and
 * exposes root-database tables and primary keys. The schemas here are built in memory, and a
 * container is used only where a base class lives in another package.
 */
using raksha;
using Xunit;
using static raksha.Tests.Schemas;

namespace raksha.Tests {
    public class MessageTests {
        static string[] Names(FieldElement[] fields) {
            return System.Array.ConvertAll(fields, f => f.name);
        }

        [Fact]
        public void AllFieldsMergeOneOfBaseAndInheritedFields() {
            var shape = new MessageElement { name = "Shape", fields = new[] { Field("name", FieldType.String) },
                oneOf = new[] { Field("Circle", FieldType.Embedded, table: "Circle"), Field("Square", FieldType.Embedded, table: "Square") } };
            var derived = Message("Derived", Field("a", FieldType.Int32), Field("base", FieldType.Embedded, table: "Base"), Field("c", FieldType.Int32));
            derived.message.baseField = "base";
            var inheriting = new MessageElement { name = "Inheriting", fields = new[] { Field("a", FieldType.Int32) }, inheritedFields = new[] { Field("z", FieldType.Int32) } };
            new SuperSchema(new[] {
                Package("shop", null), new TopLevelElement { message = shape },
                Message("Circle", Field("radius", FieldType.Double)), Message("Square", Field("side", FieldType.Double)),
                derived, Message("Base", Field("x", FieldType.Int32), Field("y", FieldType.Int32)),
                new TopLevelElement { message = inheriting }
            });

            Assert.Equal(new[] { "name", "radius", "side" }, Names(shape.GetAllFields()));
            Assert.Same(shape.GetAllFields(), shape.GetAllFields());
            Assert.Equal(new[] { "name", "radius" }, Names(shape.GetAllFields(new shop.Circle())));
            Assert.Equal(new[] { "name" }, Names(shape.GetAllFields("unmatched")));
            // With baseField naming "base", Base's fields x and y come first, the base field
            // itself is dropped, and a and c follow. inheritedFields are appended after the
            // message's own fields.
            Assert.Equal(new[] { "x", "y", "a", "c" }, Names(derived.message.GetAllFields()));
            Assert.Equal(new[] { "a", "z" }, Names(inheriting.GetAllFields()));
        }
        [Fact]
        public void SubclassesTakeTheInterfaceOfTheirPolymorphicBase() {
            var animal = new MessageElement { name = "Animal", polymorphic = true };
            var dog = new MessageElement { name = "Dog", baseClass = "Animal", baseClassPackage = "shop" };
            var pet = Field("pet", FieldType.Embedded, table: "Animal");
            var container = new SchemaContainer();
            container.Add(new SuperSchema(new[] { Package("shop", null), new TopLevelElement { message = animal }, Message("Kennel", pet) }));
            container.Add(new SuperSchema(new[] { Package("zoo", null), new TopLevelElement { message = dog }, Message("Plain") }));
            var plain = dog.schema.GetMessage("Plain", null);

            // A polymorphic message's interface is its name with an "I" prefix, qualified by
            // package, and a subclass reuses its base's interface. Plain has neither, so it gets
            // CANNOT_FIND_BASE_TYPE.
            Assert.Equal(new[] { "IAnimal", "shop.IAnimal" }, new[] { animal.scalaInterfaceName, animal.scalaInterfaceFullName });
            Assert.Equal(new[] { "IAnimal", "shop.IAnimal" }, new[] { dog.scalaInterfaceName, dog.scalaInterfaceFullName });
            Assert.Equal(new[] { "CANNOT_FIND_BASE_TYPE", "CANNOT_FIND_BASE_TYPE" }, new[] { plain.scalaInterfaceName, plain.scalaInterfaceFullName });
            Assert.Same(animal, dog.GetBaseClassMessage());
            Assert.True(animal.hasScalaInterface && dog.hasScalaInterface && dog.isSubClass);
            Assert.False(animal.isSubClass || plain.hasScalaInterface || plain.isSubClass);
            Assert.Equal("dog", dog.scalaInstanceName);
            // An embedded field whose table is polymorphic is typed by the interface, not by the
            // class.
            Assert.Equal("shop.IAnimal", pet.scalaType);
        }

        [Fact]
        public void DatabaseTablesAndPrimaryKeys() {
            var schema = Shop(Field("codes", FieldType.Int32, FieldContract.Repeated), Field("part", FieldType.Embedded, table: "Part"));
            var root = schema.GetRootMessage();
            var item = schema.GetMessage("Item", null);

            // Only repeated embedded fields count as database fields, so Item's repeated Int32
            // codes and its single embedded part give none.
            Assert.Equal(new[] { "items", "parts", "bins" }, Names(root.GetDatabaseFields()));
            Assert.Empty(item.GetDatabaseFields());
            Assert.Equal("parts", root.GetDatabaseField("Part", null).name);
            Assert.Equal("parts", root.GetDatabaseField("Part", "parts").name);
            // A field name that differs from the table's field makes the lookup return null.
            Assert.Null(root.GetDatabaseField("Part", "spares"));
            // The primary key defaults to the field named id, or follows primaryKey; a name with
            // no matching field gives null.
            Assert.Equal("id", item.GetPrimaryKey().name);
            Assert.Equal("code", schema.GetMessage("Part", null).GetPrimaryKey().name);
            item.primaryKey = "serial";
            Assert.Null(item.GetPrimaryKey());
            root.fields[0].AddIndex(new IndexField { name = "itemsByTitle", fields = new[] { "title" } });
            // AddIndex appends after the index that Table created.
            Assert.Equal(new[] { "itemsByid", "itemsByTitle" }, System.Array.ConvertAll(root.fields[0].indexes, i => i.name));
        }
    }
}
