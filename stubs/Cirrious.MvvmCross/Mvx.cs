// Stand-in for MvvmCross 3's IoC container (Cirrious.CrossCore.Mvx): the members the app and its core call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cirrious.CrossCore
{
	public static class Mvx
	{
		private static readonly Dictionary<Type, Func<object>> registry = new Dictionary<Type, Func<object>> ();

		// A new app start begins with an empty container.
		public static void Initialize ()
		{
			registry.Clear ();
		}

		public static T Resolve<T> () where T : class
		{
			return (T)Resolve (typeof(T));
		}

		public static object Resolve (Type type)
		{
			Func<object> create;
			if (!registry.TryGetValue (type, out create))
				throw new InvalidOperationException ("Mvx: nothing is registered for " + type.FullName);
			return create ();
		}

		public static void RegisterSingleton<T> (T instance) where T : class
		{
			registry [typeof(T)] = () => instance;
		}

		public static void RegisterType<TInterface, TType> () where TType : class, TInterface
		{
			registry [typeof(TInterface)] = () => IocConstruct (typeof(TType));
		}

		// Constructor injection: the widest public constructor, each parameter resolved.
		public static object IocConstruct (Type type)
		{
			var ctor = type.GetConstructors ().OrderByDescending (c => c.GetParameters ().Length).First ();
			return ctor.Invoke (ctor.GetParameters ().Select (p => Resolve (p.ParameterType)).ToArray ());
		}

		public static void Trace (string format, params object[] args)
		{
			Console.WriteLine ("mvx: " + format, args);
		}
	}
}
