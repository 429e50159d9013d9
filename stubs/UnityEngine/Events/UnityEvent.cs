// Stand-in for UnityEngine.Events.UnityEvent and UnityEventBase (Unity engine): the persistent calls, set by the
// prefab loader as the inspector would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
	public abstract class UnityEventBase
	{
		sealed class PersistentCall
		{
			public Object target;
			public MethodInfo method;
			public object[] args;
		}

		readonly List<PersistentCall> mPersistent = new List<PersistentCall>();

		/// <summary>
		/// Adds a persistent call to `methodName` on `target` (public or private, found up its type hierarchy). With an
		/// argument, the method's single int/float/string/bool/enum parameter receives it parsed; without one, a method
		/// with no parameter (or a single Object-typed parameter, given null) is taken. Throws when no method fits.
		/// </summary>
		internal void AddPersistentCall(Object target, string methodName, string argument)
		{
			if (target == null) throw new ArgumentNullException("target", "persistent call " + methodName + " has no target");
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			MethodInfo noArg = null, objArg = null, valueArg = null;
			for (Type t = target.GetType(); t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(flags))
				{
					if (m.Name != methodName) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0) noArg = noArg ?? m;
					else if (ps.Length == 1 && typeof(Object).IsAssignableFrom(ps[0].ParameterType)) objArg = objArg ?? m;
					else if (ps.Length == 1 && IsValueParam(ps[0].ParameterType)) valueArg = valueArg ?? m;
				}
			var call = new PersistentCall { target = target };
			if (argument != null && valueArg != null)
			{
				call.method = valueArg;
				call.args = new[] { Parse(argument, valueArg.GetParameters()[0].ParameterType) };
			}
			else if (noArg != null) { call.method = noArg; call.args = new object[0]; }
			else if (objArg != null && argument == null) { call.method = objArg; call.args = new object[] { null }; }
			else throw new MissingMethodException(target.GetType().Name, methodName + (argument == null ? "()" : "(" + argument + ")"));
			mPersistent.Add(call);
		}

		static bool IsValueParam(Type t)
		{
			return t == typeof(int) || t == typeof(float) || t == typeof(string) || t == typeof(bool) || t.IsEnum;
		}

		static object Parse(string s, Type t)
		{
			s = s.Trim();
			if (t == typeof(string)) return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
			if (t == typeof(int)) return int.Parse(s, CultureInfo.InvariantCulture);
			if (t == typeof(float)) return float.Parse(s.TrimEnd('f', 'F'), CultureInfo.InvariantCulture);
			if (t == typeof(bool)) return bool.Parse(s);
			return Enum.Parse(t, s);
		}

		/// <summary>A copy of the same type with the persistent calls' targets mapped (for Instantiate); runtime listeners are not copied, as in Unity.</summary>
		internal UnityEventBase CloneRemapped(Func<Object, Object> map)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			foreach (PersistentCall p in mPersistent)
			{
				Object target = map != null ? map(p.target) ?? p.target : p.target;
				copy.mPersistent.Add(new PersistentCall { target = target, method = p.method, args = p.args });
			}
			return copy;
		}

		/// <summary>Runs the persistent calls whose target still exists.</summary>
		protected void InvokePersistent()
		{
			foreach (PersistentCall p in mPersistent.ToArray())
			{
				if (p.target == null) continue;
				try { p.method.Invoke(p.target, p.args); }
				catch (TargetInvocationException e) when (e.InnerException != null)
				{
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void Invoke()
		{
			InvokePersistent();
		}
	}
}
