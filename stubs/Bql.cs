// Stand-in for the ERP host's views and BQL (PX.Data): the query types are markers that one interpreter reads over the rows in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PX.Data
{
	public class Where<A, B> { }
	public class Where<A, B, C> { }
	public class And<A> { }
	public class And<A, B> { }
	public class And<A, B, C> { }
	public class And2<A, B> { }
	public class Or<A, B> { }
	public class Or<A, B, C> { }
	public class Equal<A> { }
	public class NotEqual<A> { }
	public class IsNull { }
	public class Required<A> { }
	public class Current<A> { }
	public class True { }
	public class False { }
	public class InnerJoin<A, B> { }
	public class LeftJoin<A, B> { }
	public class LeftJoin<A, B, C> { }
	public class On<A, B> { }
	public class On<A, B, C> { }
	public class OrderBy<A> { }
	public class Asc<A> { }
	public class Asc<A, B> { }
	public class Desc<A> { }
	public class Select<A, B> { }
	public class Search<A> { }

	public class PXResult
	{
		internal object[] Items;
	}

	public class PXResult<T1> : PXResult
	{
		public static implicit operator T1(PXResult<T1> result) => (T1)result.Items[0];
	}

	public class PXResult<T1, T2> : PXResult<T1>
	{
		public static implicit operator T2(PXResult<T1, T2> result) => (T2)result.Items[1];
	}

	public class PXResult<T1, T2, T3> : PXResult<T1, T2>
	{
		public static implicit operator T3(PXResult<T1, T2, T3> result) => (T3)result.Items[2];
	}

	public class PXResult<T1, T2, T3, T4> : PXResult<T1, T2, T3>
	{
		public static implicit operator T4(PXResult<T1, T2, T3, T4> result) => (T4)result.Items[3];
	}

	public class PXResultset<T> : List<PXResult<T>>
	{
		public static implicit operator T(PXResultset<T> results) => results.Count == 0 ? default(T) : (T)results[0].Items[0];
	}

	public static class PXResultExtensions
	{
		public static IEnumerable<T> RowCast<T>(this IEnumerable rows)
		{
			foreach (object row in rows)
				yield return row is PXResult result ? (T)result.Items.First(i => i is T) : (T)row;
		}
	}

	public class PXView
	{
		public WebDialogResult Answer { get; set; }
		/// <summary>
		/// Clear and RequestRefresh do nothing in this stub, unlike PXView in the framework, which
		/// drops its cached query results and asks the screen to reload the view.
		/// </summary>
		public void Clear() { }
		public void RequestRefresh() { }
	}

	public abstract class PXSelectBase
	{
		protected readonly PXGraph graph;
		private readonly string name;
		protected PXSelectBase(PXGraph graph, string name) { this.graph = graph; this.name = name; }
		public PXView View { get; } = new PXView();

		protected IEnumerable<object[]> Rows(object[] args)
		{
			if (name != null && graph.Call(char.ToLower(name[0]) + name.Substring(1)) is IEnumerable rows)
				return Bql.Sort(graph, rows.Cast<object>().Select(r => r is PXResult result ? result.Items : new[] { r }), GetType().GetGenericArguments());
			return Bql.Select(graph, GetType().GetGenericArguments(), args);
		}
	}

	public abstract class PXSelectBase<T> : PXSelectBase
	{
		protected PXSelectBase(PXGraph graph, string name) : base(graph, name) { }
		public PXCache Cache => graph.Caches[typeof(T)];
		public virtual T Current { get => (T)Cache.Current; set => Cache.Current = value; }
		public T Insert(T row) => (T)Cache.Insert(row);
		public T Update(T row) => (T)Cache.Update(row);
		public void SetValueExt<Field>(T row, object value) => Cache.SetValueExt<Field>(row, value);
		/// <summary>
		/// AskExt returns whatever was preset in View.Answer, which is None unless set; in the
		/// framework it shows the dialog and interrupts the action with an exception until the user
		/// has answered.
		/// </summary>
		public WebDialogResult AskExt() => View.Answer;

		public PXResultset<T> Select(params object[] args)
		{
			PXResultset<T> results = Bql.Results<T>(Rows(args));
			foreach (PXResult<T> result in results)
				graph.Call(typeof(T).Name + "_RowSelected", Cache, new PXRowSelectedEventArgs { Row = result.Items[0] });
			return results;
		}

		public PXResultset<T> Search<Field>(params object[] values)
		{
			PXResultset<T> found = new PXResultset<T>();
			found.AddRange(Select().Where(r => Equals(Bql.Get(r.Items[0], typeof(Field)), values[0])));
			return found;
		}
	}

	public static class PXSelectBase<T, Config>
	{
		public static PXResultset<T> Select(PXGraph graph, params object[] args) => Bql.Results<T>(Bql.Select(graph, typeof(Config).GetGenericArguments(), args));
	}

	public class PXSelect<T> : PXSelectBase<T>
	{
		public PXSelect(PXGraph graph, string name) : base(graph, name) { }
	}

	public class PXSelect<T, W> : PXSelectBase<T>
	{
		public PXSelect(PXGraph graph, string name) : base(graph, name) { }
		public static PXResultset<T> Select(PXGraph graph, params object[] args) => PXSelectBase<T, Config>.Select(graph, args);
		public class Config { }
	}

	public class PXSelectOrderBy<T, O> : PXSelectBase<T>
	{
		public PXSelectOrderBy(PXGraph graph, string name) : base(graph, name) { }
	}

	public class PXSelectJoin<T, J, W, O> : PXSelectBase<T>
	{
		public PXSelectJoin(PXGraph graph, string name) : base(graph, name) { }
		public static PXResultset<T> Select(PXGraph graph, params object[] args) => Bql.Results<T>(Bql.Select(graph, typeof(PXSelectJoin<T, J, W, O>).GetGenericArguments(), args));
	}

	public class PXSelectReadonly2<T, J, W, O> : PXSelectBase<T>
	{
		public PXSelectReadonly2(PXGraph graph, string name) : base(graph, name) { }
	}

	public class PXFilter<T> : PXSelectBase<T>
	{
		public PXFilter(PXGraph graph, string name) : base(graph, name) { }
		public override T Current { get => (T)(Cache.Current ?? Cache.Insert(Activator.CreateInstance(typeof(T)))); set => Cache.Current = value; }
	}

	internal static class Bql
	{
		private static readonly Type[] results = { typeof(PXResult<>), typeof(PXResult<,>), typeof(PXResult<,,>), typeof(PXResult<,,,>) };

		internal static PropertyInfo Property(Type field) =>
			field.DeclaringType.GetProperty(field.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);

		private static bool IsExtension(Type dac) => dac.BaseType.IsGenericType && dac.BaseType.GetGenericTypeDefinition() == typeof(PXCacheExtension<>);

		internal static Type Table(Type field) =>
			IsExtension(field.DeclaringType) ? field.DeclaringType.BaseType.GetGenericArguments()[0] : field.DeclaringType;

		private static object Target(object row, Type field)
		{
			if (row == null || !IsExtension(field.DeclaringType))
				return row;
			return typeof(PXCache).GetMethod("GetExtension").MakeGenericMethod(field.DeclaringType).Invoke(null, new[] { row });
		}

		internal static object Get(object row, Type field) => row == null ? null : Property(field).GetValue(Target(row, field));
		internal static void Set(object row, Type field, object value) => Property(field).SetValue(Target(row, field), value);

		internal static PXResultset<T> Results<T>(IEnumerable<object[]> rows)
		{
			PXResultset<T> set = new PXResultset<T>();
			foreach (object[] items in rows)
			{
				PXResult result = (PXResult)Activator.CreateInstance(results[items.Length - 1].MakeGenericType(items.Select(i => i.GetType()).ToArray()));
				result.Items = items;
				set.Add((PXResult<T>)result);
			}
			return set;
		}

		internal static IEnumerable<object[]> Select(PXGraph graph, Type[] parts, object[] args)
		{
			List<object[]> rows = PXDatabase.Rows(parts[0]).Select(r => new[] { r }).ToList();
			HashSet<object> empty = new HashSet<object>();
			Type where = parts.FirstOrDefault(p => p.Name.StartsWith("Where"));
			for (Type join = parts.FirstOrDefault(p => p.Name.Contains("Join")); join != null; )
			{
				Type[] a = join.GetGenericArguments();
				List<object[]> joined = new List<object[]>();
				foreach (object[] row in rows)
				{
					List<object> matches = PXDatabase.Rows(a[0]).Where(m => Holds(graph, a[1], row.Concat(new[] { m }).ToArray(), null)).ToList();
					if (matches.Count == 0 && join.Name.StartsWith("LeftJoin"))
					{
						matches.Add(Activator.CreateInstance(a[0]));
						empty.Add(matches[0]);
					}
					joined.AddRange(matches.Select(m => row.Concat(new[] { m }).ToArray()));
				}
				rows = joined;
				join = a.Length > 2 ? a[2] : null;
			}
			rows = rows.Where(r => where == null || Holds(graph, where, r, new Queue<object>(args))).ToList();
			foreach (object[] row in rows)
				foreach (object item in row.Where(i => !empty.Contains(i)))
					graph.Call(item.GetType().Name + "_RowSelecting", graph.Caches[item.GetType()], new PXRowSelectingEventArgs { Row = item });
			return Sort(graph, rows, parts);
		}

		internal static IEnumerable<object[]> Sort(PXGraph graph, IEnumerable<object[]> rows, Type[] parts)
		{
			Type order = parts.FirstOrDefault(p => p.Name.StartsWith("OrderBy"));
			IOrderedEnumerable<object[]> sorted = rows.OrderBy(r => 0);
			for (Type by = order?.GetGenericArguments()[0]; by != null; )
			{
				Type[] a = by.GetGenericArguments();
				Func<object[], object> key = r => Value(graph, a[0], r, null);
				sorted = by.Name.StartsWith("Desc") ? sorted.ThenByDescending(key, Comparer<object>.Default) : sorted.ThenBy(key, Comparer<object>.Default);
				by = a.Length > 1 ? a[1] : null;
			}
			return sorted.ToList();
		}

		// Where, On, And and Or: a comparison or a nested condition, then the rest of the chain, which is all And or all Or.
		private static bool Holds(PXGraph graph, Type condition, object[] row, Queue<object> args)
		{
			Type[] a = condition.GetGenericArguments();
			if (a.Length == 1)
				return Holds(graph, a[0], row, args);
			bool nested = condition.Name.StartsWith("And2");
			bool first = nested ? Holds(graph, a[0], row, args) : Compare(graph, a[0], a[1], row, args);
			Type rest = nested ? a[1] : a.Length > 2 ? a[2] : null;
			if (rest == null)
				return first;
			bool others = Holds(graph, rest, row, args);
			return rest.Name.StartsWith("Or") ? first || others : first && others;
		}

		private static bool Compare(PXGraph graph, Type operand, Type comparison, object[] row, Queue<object> args)
		{
			object left = Value(graph, operand, row, args);
			if (comparison == typeof(IsNull))
				return left == null;
			object right = Value(graph, comparison.GetGenericArguments()[0], row, args);
			if (comparison.Name.StartsWith("Equal"))
				return left != null && Equals(left, right);
			if (comparison.Name.StartsWith("NotEqual"))
				return left != null && right != null && !Equals(left, right);
			return false; // IsSubordinateOfContact and IsWorkgroupOfContact: there is no company tree in memory
		}

		private static object Value(PXGraph graph, Type operand, object[] row, Queue<object> args)
		{
			if (operand == typeof(True) || operand == typeof(False))
				return operand == typeof(True);
			if (operand.IsGenericType)
			{
				Type field = operand.GetGenericArguments()[0];
				return operand.GetGenericTypeDefinition() == typeof(Required<>) ? args.Dequeue() : Get(graph.Caches[Table(field)].Current, field);
			}
			if (Property(operand) == null)
				return operand.DeclaringType.GetField(operand.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.IgnoreCase).GetValue(null);
			return Get(row.FirstOrDefault(Table(operand).IsInstanceOfType), operand);
		}
	}
}
