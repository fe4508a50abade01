/*
 * A test component that fills array properties through reflection with arrays built by a generic
 * method. Start looks up each property by name and gets MakeTArray closed over the property's
 * element type from GetParserMethodForTypeOf. It invokes that method on a TestGeneric, assigns the
 * result and logs values before and after.
 */
using System.Linq;
using System.Reflection;
using GalraLio;
using UnityEngine;

namespace GalraLio.MyGym.Core
{
	public class Test1 : MonoBehaviour
	{
		public class SomeClass
		{
			public override string ToString()
			{
				return "12345";
			}
		}

		public int[] strArray
		{
			get;
			set;
		}

		public SomeClass[] SomeClasses
		{
			get;
			set;
		}

		public void Start()
		{
			strArray = new int[] { 1, 2, 3 };

			Debug.Log("Should be 1: " + strArray[0]);

			var testGeneric = new TestGeneric();

			var type = GetType();
			var propInfo = type.GetProperty("strArray",
				  BindingFlags.Public |
				  BindingFlags.Instance);

			var parser = GetParserMethodForTypeOf(propInfo);
			var result = parser.Invoke(testGeneric, new object[] { });
			propInfo.SetValue(this, result);

			// MakeTArray<int> yields five default ints, so element 0 is now 0 rather than 1.
			Debug.Log("Should be empty: " + strArray[0]);

			// SomeClasses is still null here, so the null-conditional index logs nothing after the label.
			Debug.Log("Should be null:" + SomeClasses?[0]);
			var propInfo2 = type.GetProperty("SomeClasses",
				  BindingFlags.Public |
				  BindingFlags.Instance);

			var parser2 = GetParserMethodForTypeOf(propInfo2);
			var result2 = parser2.Invoke(testGeneric, new object[] { });
			propInfo2.SetValue(this, result2);

			// Each element is a new SomeClass, whose ToString gives 12345.
			Debug.Log("Should be 12345: " + SomeClasses[0]);
		}

		private MethodInfo GetParserMethodForTypeOf(PropertyInfo propertyInfo)
		{
			// GetElementType returns null for a property that is not an array, and
			// MakeGenericMethod then throws.
			var elemType = propertyInfo.PropertyType.GetElementType();
			return typeof(TestGeneric)
				.GetMethod("MakeTArray", BindingFlags.Public | BindingFlags.Instance)
				.MakeGenericMethod(elemType);
		}
	}

	public class TestGeneric
	{
		/// <summary>
		/// Always returns five elements, each made by T's parameterless constructor.
		/// </summary>
		public T[] MakeTArray<T>() where T : new()
		{
			return MakeTEnum<T>().ToArray();
		}

		public System.Collections.Generic.IEnumerable<T> MakeTEnum<T>() where T : new()
		{
			for (int i = 0; i < 5; i++)
			{
				yield return new T();
			}
		}
	}
}
