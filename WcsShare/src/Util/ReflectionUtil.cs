/*
 * Extension helpers built on reflection: they compare two objects property by property, test casts
 * that return false or null instead of throwing, fill null properties with empty values, and call
 * constructors through compiled delegates. CreateInstance and GetInstanceCreator share one static
 * two-level cache, first by type and then by a signature key. On a miss, both go through
 * CreateAndSaveActivator, which finds the constructor, compiles it with CreateActivator and stores
 * it. ReplaceNullWithDefault falls back on CreateInstance for any type it has no special case for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace WcsShare.Util
{
	public static class ReflectionUtil
	{
		/// <summary>
		/// Maps a type to its compiled constructors, keyed by the comma-joined short Name of each
		/// parameter type in order, or "EmptyTypes" for none; a (int, string) constructor is stored
		/// under "Int32,String".
		/// </summary>
		private static readonly Dictionary<Type, Dictionary<string, object>> sInstanceCreationMethods =
			new Dictionary<Type, Dictionary<string, object>>();

		/// <summary>
		/// Walks the public properties of val1's runtime type and adds one text line per mismatch;
		/// the result is true only when the list stays empty. Indexed properties are not read but
		/// still add a line, so any such property makes the result false.
		/// </summary>
		public static bool CompareProperties<T>(this T val1, T val2, out List<string> differences)
		{
			differences = new List<string>();
			PropertyInfo[] properties = val1.GetType().GetProperties();
			foreach (PropertyInfo pi in properties)
			{
				var indexParams = pi.GetIndexParameters();
				if(indexParams.Length > 0)
				{
					differences.Add("Ignoring " + pi.Name + " because we do not support index params");
					continue;
				}

				// Arrays are compared by element, not by reference, so two separate {1,2} arrays
				// match, while {1,2} against {1,3} adds "Name: [1,2] != [1,3]". Two null arrays
				// match; exactly one null is a difference.
				if (pi.PropertyType.IsArray)
				{
					Array v1 = (Array) pi.GetValue(val1, null);
					Array v2 = (Array) pi.GetValue(val2, null);

					if (v1 == null || v2 == null)
					{
						if (v1 != v2)
						{
							differences.Add(string.Format("{0}: {1} != {2}", pi.Name, v1, v2));
						}

						continue;
					}

					if(!ComparePointwise(v1, v2))
					{
						differences.Add(string.Format("{0}: [{1}] != [{2}]", pi.Name, string.Join(",", v1.Cast<object>()), string.Join(",", v2.Cast<object>())));
					}

					continue;
				}

				object value1 = pi.GetValue(val1, null);
				object value2 = pi.GetValue(val2, null);
				// Static object.Equals: two nulls are equal, otherwise the first value's Equals
				// override decides.
				if (!Equals(value1, value2))
				{
					differences.Add(string.Format("{0}: {1} != {2}", pi.Name, value1, value2));
				}
			}
			return differences.Count == 0;
		}

		/// <summary>
		/// Reads elements by a single index, so it expects one-dimensional arrays.
		/// </summary>
		private static bool ComparePointwise(Array a, Array b)
		{
			if(a.Length != b.Length)
			{
				return false;
			}

			for (int i = 0 ; i < a.Length; i++)
			{
				if(!Equals(a.GetValue(i), b.GetValue(i)))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The cast from object is an unboxing or reference conversion with no numeric or
		/// user-defined conversion, so a boxed int gives false for Is&lt;long&gt;. Null always
		/// gives false.
		/// </summary>
		public static bool Is<T>(this object obj)
		{
			if (obj == null)
			{
				return false;
			}

			try
			{
				T result = (T)obj;
				return true;
			}
			catch (InvalidCastException)
			{
				return false;
			}
		}

		/// <summary>
		/// Same cast test as Is, but returns the unboxed value, or null when obj is null or of
		/// another type.
		/// </summary>
		public static T? AsValue<T>(this object obj) where T : struct
		{
			if (obj == null)
			{
				return null;
			}

			try
			{
				T? result=(T)obj;
				return result;
			}
			catch (InvalidCastException)
			{
				return null;
			}
		}

		public static T AsReference<T>(this object obj) where T : class
		{
			if (obj == null)
			{
				return null;
			}

			try
			{
				T result = (T)obj;
				return result;
			}
			catch (InvalidCastException)
			{
				return null;
			}
		}


		/// <summary>
		/// Determines whether a type is nullable or not.
		/// </summary>
		/// <param name="t">The type that belongs to the variable in question</param>
		/// <returns>True if the variable is nullable, false else.</returns>
		public static bool IsNullable(this Type t)
		{
			if (!t.IsGenericType) return false;
			return t.GetGenericTypeDefinition() == typeof(Nullable<>);
		}

		/// <summary>
		/// Goes through all the properties of an an object that are null, gets their type and sets them to a non-null
		/// value that can be used as an initial value (for example empty array, empty string, 0 as int value, false as
		/// bool value).
		/// </summary>
		/// <param name="obj">The object in question</param>
		/// <returns>The object with all null properties replaced with a sensible (non-null) value</returns>
		public static T ReplaceNullWithDefault<T>(this T obj)
		{
			// The query is lazy, so each property's value is read as the loop reaches it.
			// Non-nullable value types are never null and are left alone.
			var properties = obj.GetType().GetProperties();
			var relevantProperties = from p in properties
									 where p.CanWrite
										   && p.CanRead
										   && (p.GetValue(obj, null) == null)
									 select p;

			foreach (var p in relevantProperties)
			{
				var propertyType = p.PropertyType;
				if (propertyType.IsArray)
				{
					p.SetValue(obj, Array.CreateInstance(p.PropertyType.GetElementType(), 0), null);
					continue;
				}

				if (propertyType == typeof(string))
				{
					p.SetValue(obj, "", null);
					continue;
				}

				// Nullable<X> gets default(X), so an int? property goes from null to 0.
				if (IsNullable(propertyType))
				{
					var underlyingType = propertyType.GetGenericArguments()[0];
					if (underlyingType.IsValueType)
					{
						p.SetValue(obj, Activator.CreateInstance(underlyingType), null); //create a new instance of value type
					}
					else
					{
						throw new ArgumentException("Cannot convert non-value nullable type to default value");
					}

					continue;
				}

				// Any other type needs a public parameterless constructor, else CreateInstance
				// throws ArgumentException.
				p.SetValue(obj, CreateInstance<object>(p.PropertyType), null);
			}

			return obj;
		}

		public delegate T InstanceCreator<out T>(params object[] args);	
		
		/// <summary>
		/// Resolves the constructor from the given parameter types and returns a delegate that
		/// casts each new object to T. Null or empty constructorArguments selects the parameterless
		/// constructor. On a cache hit, the returned delegate re-runs the lookup query on every
		/// call.
		/// </summary>
		public static InstanceCreator<T> GetInstanceCreator<T>(this Type type, Type[] constructorArguments)
		{
			Dictionary<string, object> innerDict;
			if (!sInstanceCreationMethods.TryGetValue(type, out innerDict))
			{
				innerDict = new Dictionary<string, object>();
				sInstanceCreationMethods[type] = innerDict;
			}
			else
			{
				var repeatedActivator = from kvp in innerDict where kvp.Key == ((constructorArguments != null && constructorArguments.Length > 0) ? string.Join(",", constructorArguments.Select(a => a.Name)) : "EmptyTypes") select kvp.Value;
				if (repeatedActivator.Count() > 0)
				{
					return args => (T)((ObjectActivator)repeatedActivator.First())(args);
				}
			}

			var activatorToCreateInner = CreateAndSaveActivator(type, innerDict, constructorArguments);
			return args => (T)activatorToCreateInner(args); 
		}

		/// <summary>
		/// The key comes from the runtime types of the actual args, so (5, "x") is looked up as
		/// "Int32,String". The first call with a new signature compiles and caches a constructor
		/// before invoking it.
		/// </summary>
		public static T CreateInstance<T>(this Type type, params object[] args)
		{
			Dictionary<string, object> innerDict;
			if (!sInstanceCreationMethods.TryGetValue(type, out innerDict))
			{
				innerDict = new Dictionary<string, object>();
				sInstanceCreationMethods[type] = innerDict;
			}
			else
			{
				var repeatedActivator = from kvp in innerDict where kvp.Key == ((args != null && args.Length > 0) ? string.Join(",", args.Select(a => a.GetType().Name)) : "EmptyTypes") select kvp.Value;
				if (repeatedActivator.Count() > 0)
				{
					return (T) ((ObjectActivator) repeatedActivator.First())(args);
				}
			}

			var activatorToCreate = CreateAndSaveActivator(type, innerDict, args == null ? null : args.Select(a => a.GetType()).ToArray());
			return (T)activatorToCreate(args);
		}

		/// <summary>
		/// A missing constructor raises ArgumentException naming the argument count and key. A
		/// found one is compiled and stored, replacing any entry with the same key.
		/// </summary>
		private static ObjectActivator CreateAndSaveActivator(Type type, Dictionary<string, object> innerDict, Type[] args)
		{
			var argTypes = Type.EmptyTypes;
			string argHash = "EmptyTypes";
			if (args != null && args.Length != 0)
			{
				argTypes = args;
				argHash = string.Join(",", argTypes.Select(a => a.Name));
			}

			var constructorWithSignature = type.GetConstructor(argTypes);
			if (constructorWithSignature == null)
			{
				throw new ArgumentException(string.Format("There is no constructor for {0} that takes {1}{2} arguments", type.Name, args != null ? args.Length.ToString() : "0", (args != null ? string.Format(" ({0})", argHash) : "")));
			}

			var newActivator = CreateActivator(constructorWithSignature);
			innerDict[argHash] = newActivator;

			return newActivator;
		}

		/// <summary>
		/// Compiles args =&gt; new T((P0)args[0], (P1)args[1], ...), so each call costs only array
		/// reads and converts instead of reflection. A too-short array or a wrong element type
		/// fails when the delegate runs.
		/// </summary>
		private static ObjectActivator CreateActivator(ConstructorInfo ctor)
		{
			var paramsInfo = ctor.GetParameters();
			var param = Expression.Parameter(typeof(object[]), "args");
			var argsExp = new Expression[paramsInfo.Length];

			for (int i = 0; i < paramsInfo.Length; i++)
			{
				Expression index = Expression.Constant(i);
				Type paramType = paramsInfo[i].ParameterType;
				Expression paramAccessorExp = Expression.ArrayIndex(param, index);
				Expression paramCastExp = Expression.Convert(paramAccessorExp, paramType);
				argsExp[i] = paramCastExp;
			}

			NewExpression newExp = Expression.New(ctor, argsExp);
			LambdaExpression lambda = Expression.Lambda(typeof(ObjectActivator), newExp, param);
			var compiled = (ObjectActivator)lambda.Compile();
			return compiled;
		}

		private delegate object ObjectActivator(params object[] args);
	}
}
