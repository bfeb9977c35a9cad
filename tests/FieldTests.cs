/*
 * Checks how a field's type and contract become Scala names, types, default values and builder
 * values. Also checks how references find their table through the root database of the target
 * package, and how fields bind to members of a data class. Most tests first build the shop schema
 * with the fields under test added to Item, because several results depend on the tables those
 * fields link to.
 */
using raksha;
using Xunit;
using static raksha.Tests.Schemas;

namespace raksha.Tests {
    public class FieldTests {
        [Fact]
        public void ScalaTypesAndNamesFollowTypeAndContract() {
            var count = Field("count", FieldType.Int32);
            var title = Field("title", FieldType.String, FieldContract.Optional);
            var codes = Field("codes", FieldType.Sint64, FieldContract.Repeated);
            var part = Field("part", FieldType.Embedded, table: "Part");
            var colour = Field("colour", FieldType.Enumeration, table: "Colour");
            var parent = Field("parent", FieldType.Reference, table: "Item");
            var partRef = Field("spare", FieldType.Reference, table: "Part");
            var type = Field("type", FieldType.String);
            var total = Field("total", FieldType.Formula);
            // Building the schema links part, colour, parent and spare to their tables, which the
            // qualified types and key types below need.
            Shop(count, title, codes, part, colour, parent, partRef, type, total);

            Assert.Equal(new[] { "Int", "Int", "INT32" }, new[] { count.scalaType, count.scalaBuilderType, count.scalaWireFieldType });
            Assert.Equal(new[] { "String", "Option[String]", "STRING" }, new[] { title.scalaType, title.scalaBuilderType, title.scalaWireFieldType });
            // Repeated fields keep the element type as scalaType but build into a ListBuffer;
            // optional fields keep String as scalaType but build into an Option.
            Assert.Equal(new[] { "Long", "scala.collection.mutable.ListBuffer[Long]", "SINT64" }, new[] { codes.scalaType, codes.scalaBuilderType, codes.scalaWireFieldType });
            // An embedded or enumeration type is qualified by package, and its serializer prefix
            // repeats the type name, giving shop.Part.Part. A plain scalar's prefix is just its
            // wire type, as INT32 shows.
            Assert.Equal(new[] { "shop.Part", "MESSAGE", "shop.Part.Part" }, new[] { part.scalaType, part.scalaWireFieldType, part.scalaSerializerPrefix });
            Assert.Equal(new[] { "shop.Colour", "ENUM", "shop.Colour.Colour" }, new[] { colour.scalaType, colour.scalaWireFieldType, colour.scalaSerializerPrefix });
            Assert.True(part.hasScalaDescriptor);
            Assert.False(colour.hasScalaDescriptor);
            Assert.Equal("INT32", count.scalaSerializerPrefix);
            Assert.True(title.IsOptional && codes.IsRepeated && parent.IsReference);
            Assert.False(count.IsOptional || count.IsRepeated || count.IsReference);

            // A reference takes the Scala type of its target's primary key and gets "Id" appended
            // to its name. Item's id is Int32, so parent becomes Int and parentId.
            Assert.Equal(new[] { "Int", "INT32", "parentId" }, new[] { parent.scalaType, parent.scalaWireFieldType, parent.scalaName });
            // Part's primary key is the String code, so spare becomes String and counts as not
            // primitive.
            Assert.Equal(new[] { "String", "spareId" }, new[] { partRef.scalaType, partRef.scalaName });
            Assert.True(parent.isPrimitive);
            Assert.False(partRef.isPrimitive);
            // type is a Scala keyword, so the name is wrapped in backticks; a formula gets the Raw
            // suffix instead.
            Assert.Equal("`type`", type.scalaName);
            Assert.Equal("totalRaw", total.scalaName);
            Assert.True(total.isFormula && count.isNumeric && count.isPrimitive);
            Assert.False(title.isNumeric || title.isPrimitive || title.hasLookups);
        }

        [Fact]
        public void ScalaDefaultValuesWrapEachKindOfValue() {
            var price = Field("price", FieldType.Float, defaultValue: "1.5");
            var weight = Field("weight", FieldType.Float);
            var label = Field("label", FieldType.String, defaultValue: "x");
            var note = Field("note", FieldType.String);
            var since = Field("since", FieldType.DateTime, defaultValue: 0);
            var life = Field("life", FieldType.Duration, defaultValue: 1000);
            var colour = Field("colour", FieldType.Enumeration, table: "Colour", defaultValue: "Red");
            var active = Field("active", FieldType.Boolean);
            var parent = Field("parent", FieldType.Reference, table: "Item");
            var title = Field("title", FieldType.String, FieldContract.Optional, defaultValue: "x");
            var ratio = Field("ratio", FieldType.Float, FieldContract.Optional, defaultValue: "1.5");
            var maybe = Field("maybe", FieldType.Int32, FieldContract.Optional);
            var codes = Field("codes", FieldType.Int64, FieldContract.Repeated);
            Shop(price, weight, label, note, since, life, colour, active, parent, title, ratio, maybe, codes);

            // A float default gains the f suffix, so "1.5" becomes 1.5f. A float without a default
            // falls back to 0, and hasScalaDefaultValue is false for it.
            Assert.Equal("1.5f", price.scalaDefaultValue);
            Assert.Equal("0", weight.scalaDefaultValue);
            Assert.Equal("\"x\"", label.scalaDefaultValue);
            Assert.Equal("null", note.scalaDefaultValue);
            // A DateTime or Duration default is wrapped in a constructor call around the given
            // number, and an enumeration default is qualified as package.Type.Value.
            Assert.Equal("new DateTime(0)", since.scalaDefaultValue);
            Assert.Equal("new Duration(1000)", life.scalaDefaultValue);
            Assert.Equal("shop.Colour.Red", colour.scalaDefaultValue);
            Assert.Equal("false", active.scalaDefaultValue);
            Assert.Equal("0", parent.scalaDefaultValue);
            // Optional defaults are wrapped in Some, and an optional field without a default gives
            // None. A repeated field gives Nil; both still count as having a default.
            Assert.Equal("Some(\"x\")", title.scalaDefaultValue);
            Assert.Equal("Some(1.5f)", ratio.scalaDefaultValue);
            Assert.Equal("None", maybe.scalaDefaultValue);
            Assert.Equal("Nil", codes.scalaDefaultValue);
            Assert.True(price.hasScalaDefaultValue && maybe.hasScalaDefaultValue && codes.hasScalaDefaultValue);
            Assert.False(weight.hasScalaDefaultValue);

            // The builder value ignores declared defaults: title builds from None and price from
            // 0, even though their defaults are Some("x") and 1.5f.
            Assert.Equal("None", title.scalaBuilderValue);
            Assert.Equal("Option[String]", title.scalaBuilderType);
            Assert.Equal("scala.collection.mutable.ListBuffer.empty[Long]", codes.scalaBuilderValue);
            Assert.Equal("0", price.scalaBuilderValue);
            Assert.Equal("None", maybe.scalaTypeDefaultValue);
        }
        [Fact]
        public void ReferencesResolveThroughTheRootDatabaseOfTheirPackage() {
            var parent = Field("parent", FieldType.Reference, table: "Item");
            var supplier = new FieldElement { name = "supplier", type = FieldType.Reference, table = "Supplier", tablePackage = "trade" };
            var agent = new FieldElement { name = "agent", type = FieldType.Reference, table = "Agent", tablePackage = "trade" };
            var bin = Field("bin", FieldType.Reference, table: "Bin");
            var container = new SchemaContainer();
            // Shop joins the container first and trade second. Because Add relinks every schema,
            // supplier still finds trade's Supplier.
            container.Add(Shop(parent, supplier, agent, bin));
            container.Add(new SuperSchema(new[] { Package("trade", "TradeDatabase"), Message("TradeDatabase", Table("suppliers", "Supplier", "id")),
                Message("Supplier", Field("id", FieldType.Int64)), Message("Agent", Field("id", FieldType.Int32)) }));

            Assert.Equal("items", parent.referenceInRoot().name);
            // Within its own package the root stays unqualified and the instance root lowercases
            // its initial; the key type comes from Item's Int32 id.
            Assert.Equal(new[] { "itemsByid", "ShopDatabase", "shop.Item", "Int", "shopDatabase" },
                new[] { parent.scalaReferenceIndexProperty, parent.scalaReferenceRoot, parent.scalaReferenceType, parent.scalaReferenceKeyType, parent.scalaReferenceInstanceRoot });
            Assert.False(parent.isTableForeign);
            // Across packages the root is qualified with trade, and Supplier's Int64 id gives
            // Long.
            Assert.Equal(new[] { "suppliersByid", "trade.TradeDatabase", "trade.Supplier", "Long", "tradeDatabase" },
                new[] { supplier.scalaReferenceIndexProperty, supplier.scalaReferenceRoot, supplier.scalaReferenceType, supplier.scalaReferenceKeyType, supplier.scalaReferenceInstanceRoot });
            Assert.True(supplier.isTableForeign);
            // Agent exists in trade, but TradeDatabase has no table for it. Bin has a table, but
            // its index is on label rather than id. Both produce a MissingFromRootDatabase marker.
            Assert.Equal("MissingFromRootDatabaseAgent", agent.scalaReferenceIndexProperty);
            Assert.Equal("MissingFromRootDatabaseBin", bin.scalaReferenceIndexProperty);
        }

        [Fact]
        public void FieldsBindToTheDataClassOfTheirMessage() {
            var parent = Field("parent", FieldType.Reference, table: "Item");
            var since = Field("since", FieldType.DateTime);
            var until = Field("until", FieldType.Duration);
            var title = Field("title", FieldType.String);
            var codes = Field("codes", FieldType.Int32, FieldContract.Repeated);
            var maybe = Field("maybe", FieldType.Int32, FieldContract.Optional);
            var sizes = Field("sizes", FieldType.Int64, FieldContract.Repeated);
            var schema = Shop(parent, since, until, title, codes, maybe, sizes);
            new SchemaContainer().Add(schema);
            // Types resolve from the test assembly, so Item binds to shop.Item before any values
            // are set.
            schema.Container.ResolveTypes(typeof(shop.Item).Assembly, false);
            var item = new shop.Item();

            // csSetValue converts the input: the string "7" becomes the int 7 that it returns, the
            // int 1500 becomes the long 1500, and "2500" becomes 2500.
            Assert.Equal(7, parent.csSetValue(item, "7"));
            since.csSetValue(item, 1500);
            until.csSetValue(item, "2500");
            title.csSetValue(item, "hat");
            Assert.Equal(new object[] { 7, 1500L, 2500L, "hat" }, new[] { item.parent_id, item.sinceMsecs, until.csGetValue(item), title.csGetValue(item) });
            // The reference binds to parent_id and the DateTime to sinceMsecs, while the Duration
            // binds to until under its own name.
            Assert.Equal(new[] { "parent_id", "sinceMsecs", "until", "title" }, new[] { parent.field.Name, since.field.Name, until.field.Name, title.field.Name });

            // The underlying type drops the array, Nullable and List wrappers: int[], int? and
            // List<long> give int, int and long.
            Assert.Equal(new[] { typeof(int), typeof(int), typeof(long) }, new[] { codes.csUnderlyingType(), maybe.csUnderlyingType(), sizes.csUnderlyingType() });
            Assert.Equal(3, codes.csConvert("3"));
            // The test expects the optional int to turn "" into 0, not into the passed 5. For the
            // reference, "" gives the fallback -1, and a null string gives "none".
            Assert.Equal(0, maybe.csConvert("", 5));
            Assert.Equal(12, parent.csConvert("12", -1));
            Assert.Equal(-1, parent.csConvert("", -1));
            Assert.Equal("none", title.csConvert(null, "none"));
        }
    }
}
