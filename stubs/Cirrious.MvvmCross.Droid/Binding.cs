// Stand-in for MvvmCross 3's data binding (Cirrious.MvvmCross.Binding): local:MvxBind in layouts and the
// fluent binding sets; a view follows its view model's PropertyChanged, a SeekBar's Progress binds both ways.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Android.Widget;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.MvvmCross.Droid.Views;

namespace Cirrious.MvvmCross.Binding.Droid.Views
{
	public static class MvxViewBinding
	{
		// "Text ScrambledAnswer[0]", several joined with ';'.
		public static void Bind (object source, object target, string description)
		{
			foreach (var part in description.Split (';')) {
				var words = part.Trim ().Split (new[] { ' ' }, 2);
				Bind (source, words [1].Trim (), target, words [0]);
			}
		}

		public static void Bind (object source, string path, object target, string targetProperty)
		{
			if (source == null)
				return;
			// Only a plain property name, or a name with one [n] index, is read here; MvvmCross
			// also follows dotted paths into nested properties.
			var m = Regex.Match (path, @"^(\w+)(?:\[(\d+)\])?$");
			var name = m.Groups [1].Value;
			var sourceProperty = source.GetType ().GetProperty (name);
			var property = target.GetType ().GetProperty (targetProperty);
			Action update = () => {
				var value = sourceProperty.GetValue (source);
				if (m.Groups [2].Success)
					value = ((IList)value) [int.Parse (m.Groups [2].Value)];
				property.SetValue (target, property.PropertyType == typeof(string) ? Convert.ToString (value) : Convert.ChangeType (value, property.PropertyType));
			};
			update ();
			((INotifyPropertyChanged)source).PropertyChanged += (s, e) => {
				if (string.IsNullOrEmpty (e.PropertyName) || e.PropertyName == name)
					update ();
			};
			var seekBar = target as SeekBar;
			if (seekBar != null && targetProperty == "Progress")
				seekBar.ProgressChanged += (s, e) => sourceProperty.SetValue (source, Convert.ChangeType (seekBar.Progress, sourceProperty.PropertyType));
		}
	}
}

namespace Cirrious.MvvmCross.Binding.BindingContext
{
	public static class MvxBindingContextOwnerExtensions
	{
		public static MvxFluentBindingDescriptionSet<TOwner, TSource> CreateBindingSet<TOwner, TSource> (this TOwner owner) where TOwner : MvxActivity
		{
			return new MvxFluentBindingDescriptionSet<TOwner, TSource> (owner.ViewModel);
		}
	}

	public class MvxFluentBindingDescriptionSet<TOwner, TSource>
	{
		private readonly object source;
		private readonly List<Action> bindings = new List<Action> ();

		internal MvxFluentBindingDescriptionSet (object source)
		{
			this.source = source;
		}

		public MvxFluentBindingDescription<TTarget, TSource> Bind<TTarget> (TTarget target) where TTarget : class
		{
			var description = new MvxFluentBindingDescription<TTarget, TSource> ();
			bindings.Add (() => MvxViewBinding.Bind (source, description.SourcePath, target, description.TargetProperty));
			return description;
		}

		public void Apply ()
		{
			foreach (var bind in bindings)
				bind ();
		}
	}

	public class MvxFluentBindingDescription<TTarget, TSource>
	{
		/// <summary>
		/// Without For, the target is Text for every view here, while MvvmCross uses each view
		/// type's registered default binding property.
		/// </summary>
		internal string TargetProperty = "Text";
		internal string SourcePath;

		private static string name (LambdaExpression e)
		{
			var unary = e.Body as UnaryExpression;
			return ((MemberExpression)(unary != null ? unary.Operand : e.Body)).Member.Name;
		}

		public MvxFluentBindingDescription<TTarget, TSource> For (Expression<Func<TTarget, object>> property)
		{
			TargetProperty = name (property);
			return this;
		}

		public MvxFluentBindingDescription<TTarget, TSource> To (Expression<Func<TSource, object>> property)
		{
			SourcePath = name (property);
			return this;
		}
	}
}
