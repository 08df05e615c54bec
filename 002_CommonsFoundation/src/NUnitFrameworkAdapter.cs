/*
 * Reads the running test's name and class by reflection on NUnit's TestContext, so no compile-time
 * NUnit reference is needed. Each getter walks TestContext.CurrentContext.Test and then reads Name
 * or ClassName from that object.
 */
namespace Commons.Foundation
{
	using System;
	using System.Reflection;

	public class NUnitFrameworkAdapter : ITestingFrameworkAdapter
	{
		public static Type TestContextType;

		static NUnitFrameworkAdapter()
		{
			// Runs once, on first use. If nunit.framework cannot be loaded, the type initializer
			// fails and every later use of this class throws.
			Assembly nunitFramework = Assembly.Load("nunit.framework");

			TestContextType = nunitFramework.GetType("NUnit.Framework.TestContext");
		}

		public string GetCurrentTest()
		{
			var test = GetTest();
			return GetProperty(test, "Name").ToString();
		}

		public string GetCurrentFixture()
		{
			var test = GetTest();
			// The full class name goes through AfterLast("."), and GetCurrentNamespace passes the
			// same value through BeforeLast(".").
			return GetProperty(test, "ClassName").ToString().AfterLast(".");
		}

		public string GetCurrentNamespace()
		{
			var test = GetTest();
			return GetProperty(test, "ClassName").ToString().BeforeLast(".");
		}

		private static object GetTest()
		{
			// A null target makes GetValue read the static CurrentContext property.
			object context = GetStaticProperty(TestContextType, "CurrentContext", null);
			return GetProperty(context, "Test");
		}

		private static object GetProperty(object obj, string propertyName)
		{
			return GetStaticProperty(obj.GetType(), propertyName, obj);
		}

		private static object GetStaticProperty(Type type, string propertyName, object target)
		{
			var prop = type.GetProperty(propertyName);
			Assertion.IsNotNull(prop, "Property '{0}' does not exists in Type '{1}'", propertyName, type.Name);
			return prop.GetValue(target);
		}
	}
}
