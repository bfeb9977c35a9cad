/*
 * Defines an in-memory schema model: a top-level element wraps a package, message or enumeration,
 * messages hold fields, and fields carry index and lookup definitions, with JsonFx attributes
 * marking which members are serialized and what their defaults are. FieldElement derives Scala
 * type names, wire type names, default-value literals and builder expressions from its FieldType,
 * its contract and its resolved tableType. References are followed through the schema's root
 * message to the referenced table's primary key. Fields also bind by reflection to a C# field on
 * the parent message's resolved Type to read, convert and write values. TypeElement.type resolves
 * lazily through the schema's container on first read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JsonFx.Json;
using System.Reflection;
using System.Linq;

namespace raksha {
    /// <summary>
    /// Base of every schema node; the comment and deprecated flag are shared by all of them, and
    /// Sort is a hook that does nothing here.
    /// </summary>
    public abstract class SchemaElement {
        [DefaultValue(null)]
        public string comment = null;
        [DefaultValue(false)]
        public bool deprecated = false;
        public virtual void Sort() {
        }
    }

    /// <summary>
    /// Wraps exactly one kind of content; GetFilename and Sort treat package, message and
    /// enumeration as alternatives checked in that order.
    /// </summary>
    public class TopLevelElement : SchemaElement {
        [DefaultValue(null)]
        public PackageElement package = null;
        [DefaultValue(null)]
        public MessageElement message = null;
        [DefaultValue(null)]
        public EnumElement enumeration = null;
        [DefaultValue(null)]
        public string[] dependencies = null;
        /// <summary>
        /// Precedence is package, then message, then enumeration, so an element holding both a
        /// package and a message is named "package"; returns null when all three are null.
        /// </summary>
        public string GetFilename() {
            if (package != null) return "package";
            if (message != null) return message.name;
            if (enumeration != null) return enumeration.name;
            return null;
        }

        /// <summary>
        /// Forwards to each child that is set; PackageElement does not override Sort, so its call
        /// falls through to the base no-op.
        /// </summary>
        public override void Sort() {

            if (package != null)
                package.Sort();
            if (message != null)
                message.Sort();
            if (enumeration != null)
                enumeration.Sort();
        }

        /// <summary>
        /// Returns null when no child is set, since it reuses GetFilename.
        /// </summary>
        public override string ToString() {
            return GetFilename();
        }
    }

    public class PackageElement : SchemaElement {
        public string name = null;
        [DefaultValue(null)]
        public string containerName = null;
        public string dataDir = null;
		/// <summary>
		/// Kept in memory only and excluded from JSON output.
		/// </summary>
		[JsonIgnore]
        public string SourceProtoText = null;
        public bool crossReferencing = true;

        /// <summary>
        /// Takes the text after the last dot, e.g. "game.data" gives "data"; with no dot
        /// LastIndexOf returns -1, so Substring(0) yields the whole name.
        /// </summary>
        public string shortName {
            get {
                return name != null ? name.Substring(name.LastIndexOf(".") + 1) : null;
            }
        }
    }

    /// <summary>
    /// Common base of messages and enumerations, adding a name, the declaring package and a lazily
    /// resolved runtime Type.
    /// </summary>
    public abstract class TypeElement : SchemaElement {
        public string name = null;
        [JsonIgnore]
        public PackageElement package = null; // Note this is the package where the message is declared
        private Type _type = null;
        /// <summary>
        /// Set once a resolution attempt has started, so a type that stays unresolved is not looked
        /// up again on every read.
        /// </summary>
        private bool triedToResolveType = false;
        [JsonIgnore]
        public virtual string protobufName { get { return name;  } }
        [JsonIgnore]
        public Type type {
            get {
                if (_type == null && !triedToResolveType) { // A bit ugly, but helps to ensure that we don't try to resolve twice.
                    // Returns early without setting the flag, so a read made before the schema or
                    // its container is assigned can still trigger resolution later.
                    if (schema == null || schema.Container == null) return null;
                    // The flag is raised before ResolveTypes runs, so a read of this property made
                    // during that call returns the current _type instead of starting resolution
                    // again.
                    triedToResolveType = true;
                    schema.Container.ResolveTypes(null, false);
                }
                // Holds whatever _type contains after the resolution call, possibly still null.
                return _type;
            }
            // Assigning does not touch triedToResolveType; a value set here is simply returned by
            // later reads.
            set { 
                _type = value;
            }
        }
        [JsonIgnore]
		public SuperSchema schema { get; internal set;}
    }

     public class EnumElement : TypeElement {
        public string parentClassName = null;
        public string defaultValue = null;
        public bool minimizeType = false;
        /// <summary>
        /// Starts as an empty array, never null.
        /// </summary>
        public EnumValueElement[] values = new EnumValueElement[0];
    }

    public class EnumValueElement : SchemaElement {
        public string name;
        /// <summary>
        /// Defaults to -1 when no tag is given.
        /// </summary>
        public int tag = -1;
    }

    /// <summary>
    /// Describes one field of a message: its contract, wire type and the table it refers to, plus
    /// Scala code fragments derived from those and reflection helpers for the matching C# field.
    /// </summary>
    public class FieldElement : SchemaElement {
		/// <summary>
		/// Suffixes tried by the field property: a reference field "owner" maps to the C# field
		/// "owner_id", and a DateTime or Duration field "start" maps to "startMsecs".
		/// </summary>
		public const string REFERENCE_SUFFIX = "_id";
		public const string MSECS_SUFFUX = "Msecs";
        [DefaultValue(FieldContract.Optional)]
        public FieldContract contract = FieldContract.Optional;
        [DefaultValue(FieldType.String)]
        public FieldType type = FieldType.String;
        public int tag = 0;
        [DefaultValue(null)]
        public string name = null;
        [DefaultValue("id")]
        public string column = "id";
        [DefaultValue(null)]
        public string table = null;
        [DefaultValue(null)]
        public string tableField = null;
        [DefaultValue(null)]
        public string tablePackage = null;
        [DefaultValue(null)]
        public object defaultValue = null;
        [DefaultValue(null)]
        public string resourceType = null;
        [DefaultValue(null)]
        public IndexField[] indexes = new IndexField[0];
        [DefaultValue(null)]
        public LookupField[] lookups = new LookupField[0];
        [DefaultValue(false)]
        public bool useCsharpList = false;
        [DefaultValue(null)]
        public string[] variables = null;
        [DefaultValue(TimeSpanUnit.None)]
        public TimeSpanUnit timeSpanUnit = TimeSpanUnit.None;
        [DefaultValue(false)]
        public bool isEnumBitfield = false;
        [DefaultValue(false)]
        public bool legacyExtensions = false;
        [DefaultValue(null)]
        public string category = null;
        [JsonIgnore]
        public MessageElement Parent;
        
        [DefaultValue(true)]
        public bool jsonExtensionValues = true;
    	[DefaultValue(false)]
    	public bool packed = false;
        [JsonIgnore]
    	public TypeElement tableType = null;
        [JsonIgnore]
    	public bool oneOfType = false;
        public void AddIndex(IndexField f) {
            Utils.AddToArray(ref indexes, f);
        }
		/// <summary>
		/// Cache for the reflected C# field, filled by the field property.
		/// </summary>
		private FieldInfo _field = null;
        #region properties - detail
        [JsonIgnore]
        public bool IsOptional {
            get {
                return contract == FieldContract.Optional; }
        }
        [JsonIgnore]
        public bool IsRepeated { 
            get {
                return contract == FieldContract.Repeated; }
        }
        [JsonIgnore]
        public bool IsReference {
            get {
                return type == FieldType.Reference; }
        }
        [JsonIgnore]
        public bool hasScalaDescriptor {
                get {
                    switch (type) {
                        case FieldType.Embedded: return true;
                        default: return false;
                    }
                }
            }        
        [JsonIgnore]
            public string scalaSerializerPrefix {
                get {
                    switch (type) {
                        case FieldType.Embedded :
                        case FieldType.Enumeration: return qualifiedTable() + "." + scalaTypeName();
                        case FieldType.ExtensionDictionary : return "StringKeyValuePair.StringKeyValuePair";
                        case FieldType.DateTime: return "DATETIME";
    					case FieldType.Duration : return "DURATION"; 
                        default : return scalaWireFieldType;
                    }
                }
            }
        [JsonIgnore]
            public string scalaName {
                get {
                    var n = name;
                    if (IsReference) {
                        n = n + "Id";
                    }
                    if (n == "type") n = "`"+n+"`";
    				if (isFormula) n = n+"Raw";
                    return n;
                }
            }

        [JsonIgnore]
            public FieldElement referenceInRoot() {            
                return tableType.schema
                    .GetRootMessage()
                        .fields
                        .FirstOrDefault(element => element.tableType != null && element.tableType.name == tableType.name
							&& (string.IsNullOrEmpty(tableField) || tableField == element.name) && element.indexes.Length > 0);
            }
        [JsonIgnore]
            public string scalaReferenceIndexProperty {
                get {
					var foundField = referenceInRoot();
					// Missing root registration prints a message and returns a placeholder name
					// instead of throwing.
					if (foundField == null) {
						Console.Out.WriteLine("Missing root field, type "+tableType.name+" is not registered in root");
						return "MissingFromRootDatabase"+tableType.name;
					}
                    var referencedMessage = foundField.tableMessage;
					var Pkey = referencedMessage.GetPrimaryKey();
    				var index = foundField.indexes
    					.Where(indexField => {
    					return Pkey != null && indexField.fields.Length == 1 && indexField.fields[0] == Pkey.name;
    				}).FirstOrDefault();
    				// Also reached when the referenced message has no field named by its
    				// primaryKey, because Pkey is then null and no index matches.
    				if (index == null) {
    					Console.Out.WriteLine("Missing index property"+tableType.name+" has no index with "+referencedMessage.primaryKey);
    					return "MissingFromRootDatabase"+tableType.name;
    				}
    				return index.name;
                }
            }
        [JsonIgnore]
            public string scalaReferenceRoot {
                get {
                    var prefix = isTableForeign ? tablePackage+"." : string.Empty;
                    return prefix+tableType.schema.GetRootMessage().name;
                }
            }
        [JsonIgnore]
            public string scalaReferenceType {
                get {
                    return qualifiedTable();
                }
            }
        [JsonIgnore]
            public string scalaReferenceKeyType {
                get {
                    return referenceInRoot().tableMessage.GetPrimaryKey().scalaType;
                }
            }
        [JsonIgnore]
            public string scalaReferenceInstanceRoot {
                get {
                    return Utils.LowerInitial(tableType.schema.GetRootMessage().name);
                }
            }

        [JsonIgnore]
            public string scalaWireFieldType {
                get {
                    switch (type) {
                        case FieldType.Boolean : return "BOOL";
                        case FieldType.DateTime: return "INT64";
    					case FieldType.Duration: return "INT64";
                        case FieldType.Enumeration: return "ENUM";
                        case FieldType.Reference: return referenceInRoot().tableMessage.GetPrimaryKey().scalaWireFieldType;
                        case FieldType.Embedded : return "MESSAGE";
                        case FieldType.Colour : return "STRING";
    					case FieldType.Formula: return "STRING";
                        default: return type.ToString().ToUpper();
                    }
                }
            }
        /// <summary>
        /// A polymorphic target message is named by its interface (e.g. "IHero"); any other target
        /// uses tableType.name.
        /// </summary>
        private string scalaTypeName() {
            return tableMessage != null && tableMessage.polymorphic ? tableMessage.scalaInterfaceName : tableType.name;
        }
        /// <summary>
        /// Adds the target's package name as a prefix when it has a non-empty one; with no
        /// tableType or package the bare type name is returned.
        /// </summary>
        private string qualifiedTable() {
            var typeName = scalaTypeName();
            
            var package = tableType == null || tableType.package == null  ? string.Empty : tableType.package.name;
            return !string.IsNullOrEmpty(package) ? package+"."+typeName : typeName;
        }
        [JsonIgnore]
        public string scalaType {
            get {
                switch (type) {
                    case FieldType.Embedded: {
                        return qualifiedTable();
                    }
                    case FieldType.Enumeration: return qualifiedTable();
                    case FieldType.ExtensionDictionary : return "StringKeyStringValuePair";
                    case FieldType.Bytes: return "ByteString";
                    case FieldType.String: return "String";
                    case FieldType.Int32: case FieldType.Sint32: case FieldType.Uint32: return "Int";
                    case FieldType.Int64: case FieldType.Sint64: case FieldType.Uint64: return "Long";
                    case FieldType.Double: return "Double";
                    case FieldType.Float: return "Float";
                    case FieldType.Boolean: return "Boolean";
    				case FieldType.Colour: return "String";
    				case FieldType.Formula: return "String";
                    case FieldType.Reference: return scalaReferenceKeyType;
    				case FieldType.DateTime: return "DateTime";
    				case FieldType.Duration: return "Duration";
                    default: return "UNKNOWN-"+type;
                }
            }
        }        
        [JsonIgnore]
        public string scalaBuilderType {
            get { 
                if (this.IsRepeated) return "scala.collection.mutable.ListBuffer["+scalaType+"]";
                if (this.IsOptional) return "Option["+scalaType+"]";
                return scalaType;
            }
        }
        [JsonIgnore]
        public bool isPrimitive {
            get {
                switch (type) {
                    case FieldType.Double: case FieldType.Float: case FieldType.Int64: case FieldType.Int32: case FieldType.Sint64: case FieldType.Sint32:
                    case FieldType.Uint64: case FieldType.Uint32: case FieldType.Boolean: return true;
                    case FieldType.Reference: return referenceInRoot().tableMessage.GetPrimaryKey().isPrimitive;
                    default : return false;
                }
            }
        }  
        [JsonIgnore]
        public bool isNumeric {
        get {
            switch(type) {
                    case FieldType.Double: case FieldType.Float: case FieldType.Int64: case FieldType.Int32: case FieldType.Sint64: case FieldType.Sint32:
                    case FieldType.Uint64: case FieldType.Uint32: return true;
                    default: return false;
                }
            }
        }
    	[JsonIgnore]
    	public bool isFormula {
    		get {
    		return type == FieldType.Formula;
    			}
    	}
        [JsonIgnore]
        public bool hasLookups {
            get { return lookups.Length > 0; }
        }
        [JsonIgnore]
        public string scalaTypeDefaultValue {
            get { 
                if (this.IsRepeated) return "Nil";
                if (this.IsOptional) return "None";
                switch (type) {
                    case FieldType.Double: case FieldType.Float: case FieldType.Int64: case FieldType.Int32: case FieldType.Sint64: case FieldType.Sint32:
                    case FieldType.Uint64: case FieldType.Uint32: return "0";
                    case FieldType.Boolean: return "false";
                    case FieldType.Reference: return referenceInRoot().tableMessage.GetPrimaryKey().scalaTypeDefaultValue;
                    default : 
                        return "null";
                }
            }
        }
        [JsonIgnore]
        public bool hasScalaDefaultValue {
            get {
                return defaultValue != null || this.IsOptional || this.IsRepeated;
            }
        }
        
        [JsonIgnore]
        public object scalaDefaultValue {
            get { 
                if (IsRepeated) return scalaTypeDefaultValue;
                var dv = defaultValue;
                if (type == FieldType.Duration) dv = "new Duration("+dv+")";
                if (type == FieldType.DateTime) dv = "new DateTime("+dv+")";
                if (type == FieldType.String) dv = "\""+dv+"\"";
    			if (type == FieldType.Formula) dv = "\""+dv+"\"";
                if (type == FieldType.Float) dv = dv+"f";
                if (type == FieldType.Enumeration) dv = table + "."+dv;
                if (type == FieldType.Reference && referenceInRoot().tableMessage.GetPrimaryKey().type == FieldType.String) dv = "\""+dv+"\"";
                // Checked before the enumeration case, so an optional enum with a default yields
                // Some(table.value) while a required one yields scalaType.value.
                if (IsOptional && defaultValue != null) return "Some("+dv+")";
                if (defaultValue != null && type == FieldType.Enumeration) return scalaType+"."+defaultValue;
                if (defaultValue == null) return scalaTypeDefaultValue;
                return dv;
                
            }
        }
        [JsonIgnore]
        public object scalaBuilderValue {
            get { 
                if (IsRepeated) return "scala.collection.mutable.ListBuffer.empty["+scalaType+"]";
                if (IsOptional) return "None";
                return scalaTypeDefaultValue;
            }
        }

        [JsonIgnore]
        public bool isTableForeign {
            get {
                return tableType == null || tableType.schema != Parent.schema;
            }
        }
        [JsonIgnore]
        public MessageElement tableMessage {
            get {
               return tableType as MessageElement;
            }
        }
    	[JsonIgnore]
        public EnumElement tableEnum {
            get {
               return tableType as EnumElement;
            }
        }
        [JsonIgnore]
        public SuperSchema schema {
            get {
                return Parent.schema;
            }
        }
		#endregion
        [JsonIgnore]
		public FieldInfo field {
			get { 
                if (_field == null && Parent != null && Parent.type != null) {
    				var parentType = Parent.type;
    				if (this.type == FieldType.Reference) 
    					_field = parentType.GetField(name+REFERENCE_SUFFIX);
    				if (this.type == FieldType.DateTime || this.type == FieldType.Duration) 
    					_field = parentType.GetField(name+MSECS_SUFFUX);
    				if (_field == null) _field = parentType.GetField(name);
    			}
				return _field;
			}
			set { _field = value; }
		}        
        [JsonIgnore]
		public Type csUnderlyingType() {
			var type = field.FieldType;
			if (type.IsArray) type = type.GetElementType();
			if (type.IsGenericType) {
				if (type.GetGenericTypeDefinition() == typeof(Nullable<>)) {
					type = Nullable.GetUnderlyingType(type);
				} else {
					type = type.GetGenericArguments()[0];
				}
			}
			return type;
		}

        [JsonIgnore]
		public object csConvert(object value) {
			
			// Converts to the primitive type code of the underlying field type, so field must
			// resolve first.
			return Convert.ChangeType(value, Type.GetTypeCode(csUnderlyingType()));
		}
		
        [JsonIgnore]
		public object csConvert(object value, object defaultValue) {
		    if (value == null || (value is string && string.IsNullOrEmpty((string)value))) {
                if (IsReference)
		            return defaultValue;
		        if (isNumeric) 
		            return Convert.ChangeType(0, Type.GetTypeCode(csUnderlyingType()));
                return defaultValue;
		    }
		    return Convert.ChangeType(value, Type.GetTypeCode(csUnderlyingType()));
		}

        [JsonIgnore]
		public object csGetValue(object instance) {
			return field.GetValue(instance);
		}

        [JsonIgnore]
		public object csSetValue(object instance, object value) {
			var v = value;
			if (value != null && !field.FieldType.IsAssignableFrom(value.GetType()))
			    v = Convert.ChangeType(value, Type.GetTypeCode(csUnderlyingType()));
			field.SetValue(instance, v);
			return v;
		}
		
		public override string ToString() {
		    return name;
		}
    }

    /// <summary>
    /// A message type with its own fields, optional base class or base field composition, oneOf
    /// variants and a primary key used by reference fields.
    /// </summary>
    public class MessageElement : TypeElement {
        public FieldElement[] fields = new FieldElement[0];
        public FieldElement[] inheritedFields = new FieldElement[0];
        [DefaultValue(null)]
    	public FieldElement[] database = null;
    	[DefaultValue(null)]
        public FieldElement[] oneOf = null;
        [DefaultValue(null)]
        public string baseField = null;
        [DefaultValue(null)]
        public string baseClass = null;
        [DefaultValue(null)]
        public string baseClassPackage = null;
        [DefaultValue(0)]
        public int baseClassTag = 0;
        [DefaultValue(false)]
        public bool allowReferences = false;
        [DefaultValue(false)]
        public bool storeAsYaml = false;
        /// <summary>
        /// Cache written by GetAllFields; serialized like the other public fields.
        /// </summary>
        public FieldElement[] allFields = null;
        [DefaultValue(false)]
    	public bool polymorphic = false;
		[DefaultValue("id")]
		public string primaryKey = "id";
        [JsonIgnore]
		public override string protobufName { get { return name + "TO"; } }
		
		#region database extensions
		/// <summary>
		/// True for a polymorphic message and for a direct subclass of one, while isSubClass
		/// excludes the polymorphic message itself.
		/// </summary>
		public bool hasScalaInterface {
			get {
				if (polymorphic) return true;
				var baseMessage = GetBaseClassMessage();
				return baseMessage != null && baseMessage.polymorphic;
			}
		}
		public bool isSubClass {
			get {
				var baseMessage = GetBaseClassMessage();
				return baseMessage != null && baseMessage.polymorphic;
			}
		}
        [JsonIgnore]
		public string scalaInstanceName {
			get {
				return Utils.LowerInitial(name);
			}
		}
        [JsonIgnore]
    	public string scalaInterfaceName {
    		get {
    			if (polymorphic) return "I"+name;
				var baseMessage = GetBaseClassMessage();
				if (baseMessage != null) return baseMessage.scalaInterfaceName;
				return "CANNOT_FIND_BASE_TYPE";
    		}
    	}
        [JsonIgnore]
    	public string scalaInterfaceFullName {
    		get {
    			// Same walk as scalaInterfaceName but prefixed with the package of the message
    			// that supplied the interface.
    			if (polymorphic) return package.name+".I"+name;
				var baseMessage = GetBaseClassMessage();
				if (baseMessage != null) return baseMessage.package.name+"."+baseMessage.scalaInterfaceName;
				return "CANNOT_FIND_BASE_TYPE";
    		}
    	}

        [JsonIgnore]
		public MessageElement GetBaseClassMessage() {
			return schema.GetMessage(baseClass, baseClassPackage);
		}
		#endregion
		public override string ToString() {
			return name;
		}
		
		/// <summary>
		/// Overridden as a no-op, so fields keep their declared order.
		/// </summary>
		public override void Sort() {
		}

        /// <summary>
        /// Fields that hold a repeated embedded table count as database fields.
        /// </summary>
        public FieldElement[] GetDatabaseFields() {
        	return Array.FindAll(fields, f => f.contract == FieldContract.Repeated && f.type == FieldType.Embedded);
        }
        public FieldElement GetDatabaseField(string tableName, string fieldName) {
        	// An empty fieldName matches the first database field for that table.
        	return Array.Find(fields, f => f.contract == FieldContract.Repeated && f.type == FieldType.Embedded && f.table == tableName && (string.IsNullOrEmpty(fieldName) || f.name == fieldName));
        }
        public FieldElement GetPrimaryKey() {
			// Returns null when no field carries the name in primaryKey.
			return Array.Find(fields, f => f.name == primaryKey);
        }
        /// <summary>
        /// Three modes: oneOf messages append variant fields, a baseField message splices in its
        /// base message's fields, and otherwise declared fields are followed by inheritedFields.
        /// </summary>
        public FieldElement[] GetAllFields(object value = null) {            
            if (oneOf != null && oneOf.Length > 0) {
                if (value == null) {
                    // With no value, the cached allFields is returned and holds the declared fields
                    // followed by the fields of each oneOf entry's message, in oneOf order.
                    if (allFields != null) {
                        return allFields;
                    } else {
                        List<FieldElement> allFieldsList = new List<FieldElement>(fields);
                        foreach (var oneOfField in oneOf) allFieldsList.AddRange(oneOfField.tableMessage.fields);
                        allFields = allFieldsList.ToArray();
                        return allFields;
                    }
                } else {
                    // Picks the oneOf entry whose name equals the value's runtime class name; that
                    // result is not cached, and an unmatched value gives only the declared fields.
                    FieldElement field = Array.Find(oneOf, f => f.name == value.GetType().Name);
                    if (field != null) {
                        FieldElement[] oneofFields = field.tableMessage.fields;
                        FieldElement[] allFields = new FieldElement[fields.Length + oneofFields.Length];
                        Array.Copy(fields, allFields, fields.Length);
                        Array.Copy(oneofFields, 0, allFields, fields.Length, oneofFields.Length);
                        return allFields;
                    }
                    return fields;
                }
            } else if (!string.IsNullOrEmpty(baseField)) {
                // Replaces the base field with the base message's fields at the front, e.g. fields
                // [a, base, c] with base fields [x, y] give [x, y, a, c] of length 3 + 2 - 1 = 4;
                // the base message is looked up in this message's package by the base field's
                // table.
                int baseFieldIndex = Array.FindIndex(fields, (item) => item.name == baseField);                
                MessageElement baseMsg = schema.GetMessage(fields[baseFieldIndex].table, package.name);
                FieldElement[] baseFields = baseMsg.fields;                                
                FieldElement[] allFields = new FieldElement[fields.Length + baseFields.Length - 1];             
                Array.Copy(baseFields, allFields, baseFields.Length);
                if(baseFieldIndex > 0) {
                    Array.Copy(fields, 0, allFields, baseFields.Length, baseFieldIndex);  
                }
                baseFieldIndex++;
                if (baseFieldIndex < fields.Length) {
                    // The destination offset is reduced by one because the base field itself is
                    // dropped from the result.
                    Array.Copy(fields, baseFieldIndex, allFields, baseFields.Length + baseFieldIndex - 1, fields.Length - baseFieldIndex);
                }                          
                return allFields;
            }
            // Rebuilt and written to the allFields cache on every call in this mode, unlike the
            // oneOf mode, which reuses the cache.
            this.allFields = new FieldElement[fields.Length + inheritedFields.Length];             
            Array.Copy(fields, this.allFields, fields.Length);
            Array.Copy(inheritedFields, 0, this.allFields, fields.Length, inheritedFields.Length);
            return this.allFields;            
        }
    }

    /// <summary>
    /// Names an index and the fields it covers; scalaReferenceIndexProperty looks for a
    /// single-field index on the primary key.
    /// </summary>
    public class IndexField : SchemaElement {
        public string name { get; set; }
        public string[] fields { get; set; }

    }

    /// <summary>
    /// Names a lookup and the field it uses; hasLookups only checks how many there are.
    /// </summary>
    public class LookupField : SchemaElement  {
        public string name { get; set; }
        public string field { get; set; }
    }
}
