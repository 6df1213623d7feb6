/*
 * Reflection helpers that read a member's name from a lambda, create possibly generic instances,
 * find the class whose attribute names a given type or its closest base, and look up enum types
 * and default values by name. The lambda overloads all unwrap the expression body through the
 * private GetMemberName. The enum lookups scan every loaded assembly once per name and keep the
 * answer, even a null one, in static dictionaries, so later calls with the same key skip the scan.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;
using System.Reflection;
using System.Collections;


namespace Pelmelio.Serialization
{
    public static class ReflectionUtils
    {
        /// <summary>
        /// The instance is used only to infer T, so a call like obj.GetMemberName(x =&gt; x.Name)
        /// returns "Name" without reading obj.
        /// </summary>
        public static string GetMemberName<T>(this T instance, Expression<Func<T, object>> expression)
        {
            return GetMemberName(expression);
        }

        public static string GetMemberName<T>(Expression<Func<T, object>> expression)
        {
            if (expression == null)
            {
                throw new ArgumentException("The expression cannot be null.");
            }

            return GetMemberName(expression.Body);
        }

        public static string GetMemberName<T>(this T instance, Expression<Action<T>> expression)
        {
            return GetMemberName(expression);
        }

        public static string GetMemberName<T>(Expression<Action<T>> expression)
        {
            if (expression == null)
            {
                throw new ArgumentException("The expression cannot be null.");
            }

            return GetMemberName(expression.Body);
        }

        public static object CreateInstance(Type type, Type genericType = null, params object[] constructorParams)
        {
            // MakeGenericType gets a single argument, so this path fits a type with exactly one
            // generic parameter; constructorParams then choose which constructor Activator runs.
            if (type.IsGenericType && genericType != null)
            {
                var generic = type.MakeGenericType(genericType);
                return Activator.CreateInstance(generic, constructorParams);
            }
            else
            {
                return Activator.CreateInstance(type, constructorParams);
            }
        }

        public static Type FindCustomAttributeWithType<T>(Type type, Expression<Func<T, object>> expressionField) where T : Attribute
        {
            return FindCustomAttributeWithType<T>(type, GetMemberName<T>(expressionField));
        }

        /// <summary>
        /// Returns the class in this assembly, marked with attribute T, whose attribute property
        /// fieldName holds the given type or its nearest base class. If class A's attribute names
        /// Base and class B's names Derived, passing Derived walks Derived, Base, Object, meets
        /// Derived first and returns B; passing Base returns A. An empty field name, no decorated
        /// class or no hierarchy match gives null.
        /// </summary>
        public static Type FindCustomAttributeWithType<T>(Type type, string fieldName) where T : Attribute
        {
            Type retType = null;
            if (!string.IsNullOrEmpty(fieldName))
            {
                Type[] typesUsingAttribute = GetTypesUsingCustomAttribute<T>();
                if (typesUsingAttribute != null && typesUsingAttribute.Count() > 0)
                {
                    List<Type> typesUsingAttributeFilteredByCurrent = new List<Type>() { };
                    List<Type> typesWithAttributeValue = new List<Type>() { };
                    foreach (Type typeWithAttribute in typesUsingAttribute)
                    {
                        IEnumerable<T> customAttributes = typeWithAttribute.GetCustomAttributes(typeof(T), true).Cast<T>();

                        if (customAttributes != null && customAttributes.Count() > 0)
                        {
                            // Only the first attribute instance on each class is read, and only if
                            // fieldName is a property holding a Type; fields or other value kinds
                            // are skipped.
                            T firstCustomAttribute = customAttributes.First();
                            MemberInfo[] classMembers = firstCustomAttribute.GetType().GetMember(fieldName);
                            if (classMembers != null && classMembers.Length > 0)
                            {
                                PropertyInfo propertyInfo = classMembers[0] as PropertyInfo;

                                if (propertyInfo != null)
                                {
                                    Type infoTypeValue = propertyInfo.GetValue(firstCustomAttribute, null) as Type;
                                    if (infoTypeValue != null)
                                    {
                                        // IsAssignableFrom keeps attribute values that are the
                                        // type, a base of it, or an interface it implements; the
                                        // two lists grow in step so one index addresses both.
                                        if (infoTypeValue.IsAssignableFrom(type))
                                        {
                                            typesUsingAttributeFilteredByCurrent.Add(typeWithAttribute);
                                            typesWithAttributeValue.Add(infoTypeValue);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (typesUsingAttributeFilteredByCurrent.Count > 0)
                    {
                        IEnumerable<Type> classHierarchy = GetClassHierarchy(type);
                        int index = -1;
                        foreach (Type iType in classHierarchy)
                        {
                            // IndexOf finds the first entry with that value, so when two classes
                            // name the same type the earlier one in the list wins; breaking at the
                            // first hit makes the most derived match win.
                            index = typesWithAttributeValue.IndexOf(iType);
                            if (index >= 0)
                            {
                                break;
                            }
                        }

                        if (index < 0)
                        {
                            return null;
                        }
                        retType = typesUsingAttributeFilteredByCurrent[index];
                    }
                }
            }
            return retType;
        }
        public static Type[] GetTypesUsingCustomAttribute<T>() where T : Attribute
        {
            // Only the assembly holding this code is searched, and inherit true also counts
            // attributes inherited from a base class.
            Assembly thisAssembly = System.Reflection.Assembly.GetExecutingAssembly();

            var matches = from t in thisAssembly.GetTypes()
                          let attributes = t.GetCustomAttributes(typeof(T), true)
                          where attributes != null && attributes.Length > 0
                          select t;

            return matches.ToArray<Type>();
        }

        /// <summary>
        /// Lazily yields the type and then its base classes up to and including Object; interfaces
        /// are not part of this chain, and a null type yields nothing.
        /// </summary>
        public static IEnumerable<Type> GetClassHierarchy(Type type)
        {
            if (type != null)
            {
                Type typeInHierarchy = type;

                do
                {
                    yield return typeInHierarchy;
                    typeInHierarchy = typeInHierarchy.BaseType;
                }
                while (typeInHierarchy != null && typeInHierarchy.IsInterface == false);
            }
        }

        static Dictionary<string, string[]> enumTypesByNameSpaceDict = new Dictionary<string, string[]>();
        /// <summary>
        /// The first call for a namespace scans every loaded assembly and caches the names, so
        /// assemblies loaded afterwards are not seen for that namespace; the key must not be null.
        /// </summary>
        public static string[] GetAllEnumTypeNames(string nspace)
        {
            if (enumTypesByNameSpaceDict.ContainsKey(nspace))
            {
                return enumTypesByNameSpaceDict[nspace];
            }

            List<string> enumNames = new List<string>();
            Assembly[] assemblires = AppDomain.CurrentDomain.GetAssemblies();
            for (int ii = 0; ii < assemblires.Length; ++ii)
            {
                Type[] types = assemblires[ii].GetTypes();
                foreach (Type iType in types)
                {
                    if (iType.Namespace == nspace && iType.IsEnum == true)
                    {
                        enumNames.Add(nspace + "." + iType.Name);
                    }
                }
            }

            string[] resultValues = enumNames.ToArray();
            enumTypesByNameSpaceDict.Add(nspace, resultValues);
            return resultValues;
        }

        static Dictionary<string, Type> typesByEnumNameDict = new Dictionary<string, Type>();
        public static Type GetEnumType(string enumName)
        {
            if (typesByEnumNameDict.ContainsKey(enumName))
            {
                return typesByEnumNameDict[enumName];
            }

            Type resultType = null;

            Assembly[] assemblires = AppDomain.CurrentDomain.GetAssemblies();
            for (int ii = 0; ii < assemblires.Length; ++ii)
            {
                // Assembly.GetType needs the namespace-qualified name, and the loop does not stop
                // on a hit, so when several assemblies define the enum the last one wins; a miss
                // is cached as null too.
                Type iAssemblyType = assemblires[ii].GetType(enumName);
                if (iAssemblyType != null && iAssemblyType.IsEnum)
                {
                    resultType = iAssemblyType;
                }
            }

            typesByEnumNameDict.Add(enumName, resultType);
            return resultType;
        }


        static Dictionary<string, Enum> defaultEnumValueByEnumNameDict = new Dictionary<string, Enum>();
        public static Enum GetDefaultEnumValue(string enumName)
        {
            if (defaultEnumValueByEnumNameDict.ContainsKey(enumName))
            {
                return defaultEnumValueByEnumNameDict[enumName];
            }

            Enum enumValue = null;

            Type enumType = null;

            if (!string.IsNullOrEmpty(enumName))
            {
                enumType = GetEnumType(enumName);
            }

            if (enumType != null)
            {
                // Enum.GetValues sorts by the unsigned binary value, so the default is the member
                // with the smallest such value, not the first declared: for an enum declaring B =
                // 2 then A = 1 it is A. An enum with no members makes GetValue(0) throw.
                enumValue = (Enum)Enum.Parse(enumType, Enum.GetValues(enumType).GetValue(0).ToString());
            }

            defaultEnumValueByEnumNameDict.Add(enumName, enumValue);
            return enumValue;
        }


        public static T ConvertEnum<T>(Enum enumValue)
        {
            // Conversion goes by member name, not number: the text of enumValue is parsed into T,
            // which throws ArgumentException when T has no member of that name.
            return (T)Enum.Parse(typeof(T), enumValue.ToString());
        }

        private static string GetMemberName(Expression expression)
        {
            if (expression == null)
            {
                throw new ArgumentException("The expression cannot be null.");
            }

            if (expression is MemberExpression)
            {
                // Reference type property or field
                var memberExpression = (MemberExpression)expression;
                return memberExpression.Member.Name;
            }

            if (expression is MethodCallExpression)
            {
                // Reference type method
                var methodCallExpression = (MethodCallExpression)expression;
                return methodCallExpression.Method.Name;
            }

            if (expression is UnaryExpression)
            {
                // Property, field of method returning value type
                var unaryExpression = (UnaryExpression)expression;
                // The Convert node's operand holds the real member, so x => x.Count gives Count.
                return GetMemberName(unaryExpression);
            }

            throw new ArgumentException("Invalid expression");
        }

        private static string GetMemberName(UnaryExpression unaryExpression)
        {
            if (unaryExpression.Operand is MethodCallExpression)
            {
                var methodExpression = (MethodCallExpression)unaryExpression.Operand;
                return methodExpression.Method.Name;
            }

            // Any operand that is neither a method call nor a member access fails this cast with
            // InvalidCastException rather than the ArgumentException used above.
            return ((MemberExpression)unaryExpression.Operand).Member.Name;
        }
    }
}
