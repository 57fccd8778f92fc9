// Stand-in for MvvmCross 3's view models, application and app start (Cirrious.MvvmCross.ViewModels).
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Cirrious.CrossCore;

namespace Cirrious.MvvmCross.ViewModels
{
	public interface IMvxViewModel : INotifyPropertyChanged
	{
	}

	// Shows and closes views; the platform part registers it.
	public interface IMvxViewPresenter
	{
		void Show (Type viewModelType);

		void Close (IMvxViewModel viewModel);
	}

	public abstract class MvxViewModel : IMvxViewModel
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged ([CallerMemberName] string propertyName = null)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler (this, new PropertyChangedEventArgs (propertyName));
		}

		protected void Close (IMvxViewModel viewModel)
		{
			Mvx.Resolve<IMvxViewPresenter> ().Close (viewModel);
		}
	}

	public interface IMvxAppStart
	{
		/// <summary>
		/// Takes no argument here; the MvvmCross IMvxAppStart.Start takes an optional hint object.
		/// </summary>
		void Start ();
	}

	public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
	{
		public void Start ()
		{
			Mvx.Resolve<IMvxViewPresenter> ().Show (typeof(TViewModel));
		}
	}

	public abstract class MvxApplication
	{
		public virtual void Initialize ()
		{
		}

		protected void RegisterAppStart<TViewModel> () where TViewModel : IMvxViewModel
		{
			Mvx.RegisterSingleton<IMvxAppStart> (new MvxAppStart<TViewModel> ());
		}
	}
}
