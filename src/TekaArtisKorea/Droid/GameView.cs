/*
 * Runs one screen of a picture word puzzle: an image is shown, scrambled letter tiles are tapped
 * into answer slots, and a correct answer awards coins and moves on to the next question. Tiles
 * are TextViews found in the layout and slots are EditTexts built for each answer. textToEditDict
 * links each tile to the slot it filled, and ViewModel.UserAnswer holds one character per slot,
 * with a space for a cleared one. A tap flies a floating copy of the letter between tile and slot,
 * and further taps are ignored while animSet is non-null until the flight ends and checkAnswer
 * runs. The hint, menu and coin dialogs exclude each other through three visibility flags and
 * spend coins through calculateCoinsBalance. The coin dialog also drives the in-app billing
 * connection, a free-coin countdown service, sharing and ads.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Provider;
using Android.Net;
using Android.Views.Animations;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Chance.MvvmCross.Plugins.UserInteraction;
using CelebGame.Core;
using CelebGame.Core.Services;
using CelebGame.Core.ViewModels;
using CelebGame.Droid.Ads;
using System.Diagnostics;
using System.ComponentModel;
using Android.Graphics.Drawables;
using Xamarin.InAppBilling;
using TekaArtisKorea.Droid.Services;
using Cirrious.MvvmCross.Binding.Droid.Views;

namespace TekaArtisKorea.Droid
{
	[Activity (Theme = "@android:style/Theme.NoTitleBar",
		ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, 
		ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation
	)]			
	public class GameView : MvxActivity
	{
		/// <summary>
		/// Maps a letter tile's view Id to the Id of the answer slot it filled. Clearing a slot
		/// finds the key by its value to send the letter back to the right tile, and adding the
		/// same tile Id a second time throws.
		/// </summary>
		private Dictionary<int, int> textToEditDict = new Dictionary<int, int>();
		/// <summary>
		/// Letter tiles, collected once by getTextViews. A tile's Visibility tells whether it is
		/// still available (Visible) or has been placed or removed (Invisible).
		/// </summary>
		private List<TextView> textViewList = new List<TextView>();
		/// <summary>
		/// Answer slots in row order. A slot's position in this list is also its character index in
		/// ViewModel.UserAnswer.
		/// </summary>
		private List<EditText> editTextList = new List<EditText>();
		private ViewGroup layout;
		private AdView adView;
		private IGameSettings settings;
		private LinearLayout layoutAdmob;
		private ImageView imageView;
		private CustomFont customFont;
		private LayoutInflater li;
		/// <summary>
		/// Distance in pixels between the top of the screen and the top of layout. It is subtracted
		/// from GetLocationOnScreen results so they can be used as margins inside layout.
		/// </summary>
		private int topOffset;
		/// <summary>
		/// The single floating letter used for every tile-to-slot and slot-to-tile flight. It stays
		/// Gone between animations.
		/// </summary>
		private TextView animTextView;
		private ISoundManager soundManager;
		private IAppInfo appInfo;
		private Button buttonWrong;
		private ImageButton btnHint;
		private ImageButton btnMenu;
		private Random rand = new Random ();
		/// <summary>
		/// This receiver is registered in OnResume for the countdown service's intent action.
		/// </summary>
		private FreeCoinReceiver freeCoinReceiver = new FreeCoinReceiver ();
		private LinearLayout getCoins;
		private Dialog dialogGetCoins;
		private TextView textViewCoinsTimer;
		/// <summary>
		/// Shown in the coin dialog until the first UpdateTimer call replaces it. The last value is
		/// kept for later openings of the dialog.
		/// </summary>
		private string timerText = "00:60:00";
		private Button btnGetFreeCoins;
		private InterstitialListerner intlistener;
		private InterstitialAd finalAd;
		private RadioButton radioDefault;
		private RadioButton radioSabah;
		private IList<Product> products;
		private IInAppPurchase inAppPurchase;
		private Button btnCoins1;
		private Button btnCoins2;
		private Button btnCoins3;
		private Button btnCoins4;
		private Bitmap bitmapToDisplay;
		/// <summary>
		/// Non-null while a letter flight is running. Tile and slot click handlers return early
		/// during that time, and each flight's AnimationEnd sets it back to null.
		/// </summary>
		private AnimationSet animSet = null;
		private LinearLayout ll1;
		private LinearLayout ll2;
		private LinearLayout ll3;
		/// <summary>
		/// Lets OnWindowFocusChanged load the first question only the first time the window gains
		/// focus.
		/// </summary>
		private bool isFirstRun = true;
		/// <summary>
		/// Together with the next two flags, keeps at most one of the coin, hint and menu dialogs
		/// open. Each opener returns early if any flag is set, and every dismiss or cancel path
		/// clears its own flag.
		/// </summary>
		private bool isGetCoinsDialogVisible = false;
		private bool isDialogHintsVisible = false;
		private bool isMenuVisible = false;
		/// <summary>
		/// Replaced by Connect each time the coin dialog opens; read through the BillingConnection
		/// property.
		/// </summary>
		private InAppBillingServiceConnection billingConnection;
		private MiscHelpers helpers = new MiscHelpers ();

		/// <summary>
		/// Resolves the game services, finds the fixed views, wires the three top buttons and
		/// prepares tiles, the floating letter, fonts and ads. The board itself is built later in
		/// OnWindowFocusChanged.
		/// </summary>
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			this.settings = Mvx.Resolve<IGameSettings> ();
			this.soundManager = Mvx.Resolve<ISoundManager> ();
			this.appInfo = Mvx.Resolve<IAppInfo> ();
			this.inAppPurchase = Mvx.Resolve<IInAppPurchase> ();

			SetContentView (Resource.Layout.GameView);
			Flurry.Analytics.FlurryAgent.SetLogEnabled(true);
			Flurry.Analytics.FlurryAgent.Init (this, "YOUR_FLURRY_API_KEY");
			li = LayoutInflater.From (this);
			layoutAdmob = FindViewById<LinearLayout> (Resource.Id.linearlayoutAdmob);
			imageView = FindViewById<ImageView> (Resource.Id.imageViewLevels);
			buttonWrong = FindViewById<Button> (Resource.Id.buttonWrong);
			layout = FindViewById<ViewGroup> (Resource.Id.layoutConstraint);
			ll1 = FindViewById<LinearLayout> (Resource.Id.linearLayout1);
			ll2 = FindViewById<LinearLayout> (Resource.Id.linearLayout2);
			ll3 = FindViewById<LinearLayout> (Resource.Id.linearLayout3);
			btnHint = FindViewById<ImageButton> (Resource.Id.btnHint);			
			btnHint.Click += (object sender, EventArgs e) => 
			{
				btnHintClicked();
			};
			getCoins = FindViewById<LinearLayout> (Resource.Id.linearLayoutCoins);
			getCoins.Click += (object sender, EventArgs e) => 
			{
				getCoinsClicked();
			};

			btnMenu = FindViewById<ImageButton> (Resource.Id.btnMenu);
			btnMenu.Click += (object sender, EventArgs e) => 
			{
				btnMenuClicked();
			};				

			// getTextViews must run before createTempTextView adds animTextView to layout, or the
			// floating letter would be collected as a tile. setupTextViewClick relies on the
			// filled textViewList.
			getTextViews (layout);
			setupTextViewClick ();
			createTempTextView ();
			customizeFont ();
			createBannerAd ();
			createInterstitial ();
		}

		private void btnMenuClicked ()
		{			
			if (isMenuVisible || isGetCoinsDialogVisible || isDialogHintsVisible) {
				return;
			}

			this.isMenuVisible = true;
			soundManager.PlaySound ("click");

			var dialogMenu = new Dialog (this, Resource.Style.CustomDialog);
			dialogMenu.Window.RequestFeature (WindowFeatures.NoTitle);
			dialogMenu.Window.Attributes.WindowAnimations = Resource.Style.DialogSlideUpAnimation;
			dialogMenu.SetContentView (Resource.Layout.DialogMenu);

			// Binds the dialog's seek bar progress and its label to ViewModel.SoundVolume, so
			// moving the bar changes the view model value and the label follows it.
			var set = this.CreateBindingSet<GameView, GameViewModel> ();
			var seekbar = (SeekBar)dialogMenu.FindViewById (Resource.Id.seekBarSoundVolume);
			set.Bind (seekbar).For (sb => sb.Progress).To (vm => vm.SoundVolume);
			var textview = (TextView)dialogMenu.FindViewById (Resource.Id.textViewSoundVolume);
			set.Bind (textview).To (vm => vm.SoundVolume);
			set.Apply ();

			var layout = (ViewGroup)dialogMenu.FindViewById (Resource.Id.layoutConstraint);
			CustomFont customFont = new CustomFont (this);
			customFont.SetFont (layout);

			radioDefault = dialogMenu.FindViewById<RadioButton> (Resource.Id.radioButtonDefault);
			radioSabah = dialogMenu.FindViewById<RadioButton> (Resource.Id.radioButtonSabah);
			radioDefault.Click += RadioDefaultButton_Click;
			radioSabah.Click += RadioSabahButton_Click;
			// The default radio button mirrors the stored language choice each time the menu is
			// built.
			radioDefault.Checked = settings.IsDefaultLanguageSetting;			

			var linearLayoutDialogMenuOK = (TextView)dialogMenu.FindViewById (Resource.Id.textViewDialogMenuOK);
			// Each menu action dismisses the dialog and clears isMenuVisible itself, because
			// Dismiss does not raise CancelEvent. Only back presses and outside taps go through
			// the cancel handler below.
			linearLayoutDialogMenuOK.Click += (s, arg) => {
				dialogMenu.Dismiss ();
				isMenuVisible = false;
				soundManager.PlaySound ("click");
			};

			var linearLayoutGetCoins = (LinearLayout)dialogMenu.FindViewById (Resource.Id.linearLayoutGetCoinsMenu);
			// isMenuVisible must be cleared before getCoinsClicked, which returns at once while
			// any dialog flag is set.
			linearLayoutGetCoins.Click += (s1, e1) => {
				dialogMenu.Dismiss ();
				isMenuVisible = false;
				soundManager.PlaySound ("click");
				getCoinsClicked();
			};

			var linearLayoutShareThisApp = (LinearLayout)dialogMenu.FindViewById (Resource.Id.linearLayoutShareThisApp);
			linearLayoutShareThisApp.Click += (s2, e2) => {
				dialogMenu.Dismiss ();
				isMenuVisible = false;
				soundManager.PlaySound ("click");
				shareThisApp();
			};	

			var linerLayoutRateThisGame = (LinearLayout)dialogMenu.FindViewById (Resource.Id.linearLayoutRateThisGame);
			linerLayoutRateThisGame.Click += (s3, e3) => {
				dialogMenu.Dismiss ();
				isMenuVisible = false;
				soundManager.PlaySound ("click");	
				appInfo.RateThisGame();
			};	

			var linearLayoutAbout = (LinearLayout)dialogMenu.FindViewById (Resource.Id.linearLayoutAbout);
			linearLayoutAbout.Click += (s4, e4) => {
				dialogMenu.Dismiss ();
				isMenuVisible = false;
				soundManager.PlaySound ("click");
				StartActivity (new Intent (this, typeof(AboutView)));
			};
		
			dialogMenu.CancelEvent += (cSender, cE) => {
				this.isMenuVisible = false;
			};

			dialogMenu.Show ();		
		}

		/// <summary>
		/// Stores the choice and shows a notice. The locale itself is switched by checkLanguage.
		/// </summary>
		private void RadioDefaultButton_Click (object sender, EventArgs e)
		{
			settings.IsDefaultLanguageSetting = true;		
			changeLanguage ();		
		}

		private void RadioSabahButton_Click (object sender, EventArgs e)
		{
			settings.IsDefaultLanguageSetting = false;
			changeLanguage ();
		}

		/// <summary>
		/// Only shows an alert, passing the title and message resource key names. In this class the
		/// locale is applied by checkLanguage, which is reached from startEffect.
		/// </summary>
		async private void changeLanguage()
		{
			string titleResource = "dialogtitle_menu_language";
			string messageResource = "dialogmessage_menu_language";

			await Mvx.Resolve<IUserInteraction> ().AlertAsync (messageResource, titleResource);
		}

		private void getCoinsClicked ()
		{
			if (isMenuVisible || isGetCoinsDialogVisible || isDialogHintsVisible) {
				return;
			}

			this.isGetCoinsDialogVisible = true;
			// Opens a fresh billing connection each time the dialog opens. Once connected,
			// getInventory writes prices into btnCoins1 to btnCoins4, which this method assigns
			// further down.
			Connect();

			soundManager.PlaySound ("ting");
			dialogGetCoins = new Dialog (this, Resource.Style.CustomDialog);
			dialogGetCoins.Window.RequestFeature (WindowFeatures.NoTitle);
			dialogGetCoins.Window.Attributes.WindowAnimations = Resource.Style.DialogSlideUpAnimationInverse;
			dialogGetCoins.SetContentView (Resource.Layout.DialogGetCoins);
			dialogGetCoins.CancelEvent += (cS, cE) => {
				this.isGetCoinsDialogVisible = false;
			};

			var layout = (ViewGroup)dialogGetCoins.FindViewById (Resource.Id.layoutConstraint);
			CustomFont customFont = new CustomFont (this);
			customFont.SetFont (layout);	

			var lblBtnCoinsForSale1 = (TextView)dialogGetCoins.FindViewById (Resource.Id.textViewBtnCoinsForSale1);
			// Each pack's label shows its coin amount from the view model, and its button passes a
			// product id to BuyItem. BuyItem does nothing until getInventory has loaded products.
			lblBtnCoinsForSale1.Text = ViewModel.CoinsForSale1.ToString ();
			btnCoins1 = (Button)dialogGetCoins.FindViewById (Resource.Id.buttonBtnCoinsForSale1);
			btnCoins1.Click += (buyS1, buyE1) => {
				soundManager.PlaySound("click");					
				BuyItem("tekaartiskorea.coinsforsale1");
			};

			var lblBtnCoinsForSale2 = (TextView)dialogGetCoins.FindViewById (Resource.Id.textViewBtnCoinsForSale2);
			lblBtnCoinsForSale2.Text = ViewModel.CoinsForSale2.ToString ();
			btnCoins2 = (Button)dialogGetCoins.FindViewById (Resource.Id.buttonBtnCoinsForSale2);
			btnCoins2.Click += (buyS2, buyE2) => {
				soundManager.PlaySound("click");					
				BuyItem("tekaartiskorea.coinsforsale2");
			};

			var lblBtnCoinsForSale3 = (TextView)dialogGetCoins.FindViewById (Resource.Id.textViewBtnCoinsForSale3);
			lblBtnCoinsForSale3.Text = ViewModel.CoinsForSale3.ToString ();
			btnCoins3 = (Button)dialogGetCoins.FindViewById (Resource.Id.buttonBtnCoinsForSale3);
			btnCoins3.Click += (buyS3, buyE3) => {
				soundManager.PlaySound("click");					
				BuyItem("tekaartiskorea.coinsforsale3");
			};

			var lblBtnCoinsForSale4 = (TextView)dialogGetCoins.FindViewById (Resource.Id.textViewBtnCoinsForSale4);
			lblBtnCoinsForSale4.Text = ViewModel.CoinsForSale4.ToString ();
			btnCoins4 = (Button)dialogGetCoins.FindViewById (Resource.Id.buttonBtnCoinsForSale4);
			btnCoins4.Click += (buyS4, buyE4) => {
				soundManager.PlaySound("click");					
			    BuyItem("tekaartiskorea.coinsforsale4");
			};

			var btnShareText = (TextView)dialogGetCoins.FindViewById (Resource.Id.textViewFreeCoinsForShareShare);
			// Shows the reward and the remaining shares; for example FreeCoinsForShare 20 with
			// ShareCountSetting 3 reads "20 x 3".
			btnShareText.Text = string.Format (
				@"{0} x {1}", ViewModel.FreeCoinsForShare,ViewModel.ShareCountSetting);
			var btnShare = (Button)dialogGetCoins.FindViewById (Resource.Id.buttonFreeCoinsForShareShare);
			// While shares remain, the share count is decremented and the coins are credited as
			// the chooser opens. The dialog is dismissed first, so its flag is cleared even when
			// no shares remain.
			btnShare.Click += (s1, e1) => {
				dialogGetCoins.Dismiss ();
				isGetCoinsDialogVisible = false;
				if(settings.ShareCountSetting > 0) {
					settings.ShareCountSetting--;
					ViewModel.UserCoins += ViewModel.FreeCoinsForShare;
					soundManager.PlaySound("click");					
					shareThisApp();
				}

			};
			var linearLayoutFreeCoinsShare = (LinearLayout)dialogGetCoins.FindViewById (Resource.Id.linearLayoutFreeCoinsForShare);
			var textViewSharedMessage = (TextView)dialogGetCoins.FindViewById(Resource.Id.textViewSharedMessage);
			textViewSharedMessage.Text = Java.Lang.String.Format (Resources.GetString (Resource.String.shared_message), ViewModel.ShareCountSetting);
			// The message and the share row both disappear once the share count reaches zero.
			textViewSharedMessage.Visibility = linearLayoutFreeCoinsShare.Visibility = ViewModel.ShareCountSetting ==0 ? ViewStates.Gone : ViewStates.Visible;

			var btnGetFreeCoinsTimerText = (TextView)dialogGetCoins.FindViewById (Resource.Id.textViewGetFreeCoinsTimer);
			btnGetFreeCoinsTimerText.Text = Java.Lang.String.Format (Resources.GetString (Resource.String.free_coins_message), ViewModel.FreeCoins);			
			textViewCoinsTimer = (TextView)dialogGetCoins.FindViewById (Resource.Id.textViewGetFreeCoinsTimerText);
			textViewCoinsTimer.Text = timerText;
			btnGetFreeCoins = (Button)dialogGetCoins.FindViewById (Resource.Id.buttonGetFreeCoinsTimerClick);
			// The free-coin button is hidden while FreeCoinService is running. UpdateTimer shows
			// it again when the countdown reaches zero.
			btnGetFreeCoins.Visibility = IsServiceRunning() ?  ViewStates.Invisible : ViewStates.Visible;
			btnGetFreeCoins.Click += (s2, e2) => {					
				// IsFreeCoinsButtonClicked marks a pending reward; UpdateTimer or OnResume pays
				// FreeCoins and clears it. Until then, further taps do nothing and the service is
				// started only if it is not already running.
				if(!ViewModel.IsFreeCoinsButtonClicked)	{
					ViewModel.IsFreeCoinsButtonClicked = true;
					btnGetFreeCoins.Visibility = IsServiceRunning() ? ViewStates.Invisible : ViewStates.Visible;
					if(!IsServiceRunning())
						StartService (new Intent (this, typeof(TekaArtisKorea.Droid.Services.FreeCoinService)));
					soundManager.PlaySound("ting");
				}				
			};


			var btnRestorePurchases = (Button)dialogGetCoins.FindViewById (Resource.Id.buttonRestorePurchases);
			// Restoring consumes owned products, which credits their coins through
			// consumePurchase.
			btnRestorePurchases.Click += (s3, e3) => {
				soundManager.PlaySound("click");
				UpdatePurchasedItems ();
			};

			var linearLayoutCancel = (TextView)dialogGetCoins.FindViewById (Resource.Id.textViewLinearLayoutCancel);
			linearLayoutCancel.Click += (s, arg) => {
				dialogGetCoins.Dismiss ();
				isGetCoinsDialogVisible = false;
				soundManager.PlaySound("click");								
			};

			dialogGetCoins.Show ();			
		}

		private void btnHintClicked ()
		{
			if (isMenuVisible || isGetCoinsDialogVisible || isDialogHintsVisible) {
				return;
			}

			this.isDialogHintsVisible = true;
			// Setting IsHintClicked stops ShakeHint from shaking the hint button while the flag
			// stays true.
			ViewModel.IsHintClicked = true;
			soundManager.PlaySound ("ting");
			var dialogHints = new Dialog (this, Resource.Style.CustomDialog);
			dialogHints.Window.RequestFeature (WindowFeatures.NoTitle);
			dialogHints.Window.Attributes.WindowAnimations = Resource.Style.DialogSlideUpAnimationInverse;
			dialogHints.SetContentView (Resource.Layout.DialogHint);	

			var layout = (ViewGroup)dialogHints.FindViewById (Resource.Id.layoutConstraint);
			CustomFont customFont = new CustomFont (this);
			customFont.SetFont (layout);	

			var linearLayoutCancel = (TextView)dialogHints.FindViewById (Resource.Id.textViewHintCancel);
			linearLayoutCancel.Click += (s, arg) => {
				dialogHints.Dismiss ();
				isDialogHintsVisible = false;
				soundManager.PlaySound ("click");
			};

			var txtExposeLetterCoins = (TextView)dialogHints.FindViewById (Resource.Id.textViewExposeALetterCoins);
			txtExposeLetterCoins.Text = ViewModel.ExposeALetterCoins.ToString ();
			var linearLayoutExposeLetter = (LinearLayout)dialogHints.FindViewById (Resource.Id.linearLayoutExposeALetter);
			linearLayoutExposeLetter.Click += (s1, e1) => {
				// Affordability counts both coin pools, and a short balance opens the coin dialog
				// instead. Coins are charged only when exposeALetter actually placed a letter.
				if(ViewModel.UserCoins+ViewModel.PurchasedCoins >= ViewModel.ExposeALetterCoins) {
					dialogHints.Dismiss ();
					isDialogHintsVisible = false;
					if(exposeALetter()) {
						calculateCoinsBalance(ViewModel.ExposeALetterCoins);
						soundManager.PlaySound ("click");
					}
				}
				else {
					dialogHints.Dismiss ();
					isDialogHintsVisible = false;
					getCoinsClicked();
				}
			};

			var txtRemoveLettersCoins = (TextView)dialogHints.FindViewById (Resource.Id.textViewRemoveLettersCoins);
			txtRemoveLettersCoins.Text = ViewModel.RemoveLettersCoins.ToString ();
			var linearLayoutRemoveLetters = (LinearLayout)dialogHints.FindViewById (Resource.Id.linearLayoutRemoveLetters);
			// The remove-letters option is hidden once ViewModel.LettersRemoved is true, which
			// removeLetters sets.
			linearLayoutRemoveLetters.Visibility = ViewModel.LettersRemoved ? ViewStates.Gone : ViewStates.Visible;
			linearLayoutRemoveLetters.Click += (s2, e2) => {
				// Charged without a result check, because removeLetters always runs to the end.
				if(ViewModel.UserCoins+ViewModel.PurchasedCoins >= ViewModel.RemoveLettersCoins) {
					dialogHints.Dismiss ();
					isDialogHintsVisible = false;
					removeLetters();
					calculateCoinsBalance (ViewModel.RemoveLettersCoins);
					soundManager.PlaySound ("click");
				}
				else {
					dialogHints.Dismiss ();
					isDialogHintsVisible = false;
					getCoinsClicked();
				}
			};

			var txtSolveQuestionCoins = (TextView)dialogHints.FindViewById (Resource.Id.textViewSolveQuestionCoins);
			txtSolveQuestionCoins.Text = ViewModel.SolveQuestionCoins.ToString ();
			var linearLayoutSolveQuestion = (LinearLayout)dialogHints.FindViewById (Resource.Id.linearLayoutSolveQuestion);
			// Fills the whole answer and then charges, so a 30-coin solve with 10 purchased and 50
			// user coins leaves 0 and 30.
			linearLayoutSolveQuestion.Click += (s3, e3) => {
				if(ViewModel.UserCoins+ViewModel.PurchasedCoins >= ViewModel.SolveQuestionCoins) {
					dialogHints.Dismiss ();
					isDialogHintsVisible = false;
					solveQuestion();
					calculateCoinsBalance(ViewModel.SolveQuestionCoins);
					soundManager.PlaySound ("click");		
				}
				else {
					dialogHints.Dismiss ();
					isDialogHintsVisible = false;
					getCoinsClicked();
				}
			};

			var linearLayoutAskFacebook = (LinearLayout)dialogHints.FindViewById (Resource.Id.linearLayoutAskFacebook);
			// Asking for help is free: the dialog closes and a screenshot is shared.
			linearLayoutAskFacebook.Click += (s4, e4) => {				
				dialogHints.Dismiss ();
				isDialogHintsVisible = false;
				soundManager.PlaySound ("click");		
				askFacebook();
			};

			dialogHints.CancelEvent += (cSender, cE) => {
				this.isDialogHintsVisible = false;
			};

			dialogHints.Show ();
		}

		/// <summary>
		/// Receives the remaining seconds of the free-coin countdown and moves the work to the UI
		/// thread. Nothing happens until the coin dialog has been built once and textViewCoinsTimer
		/// exists.
		/// </summary>
		public void UpdateTimer (int second)
		{
			RunOnUiThread (() => {	

				if (this.textViewCoinsTimer != null) {
						var ts = new TimeSpan (0, 0, second);
						btnGetFreeCoins.Visibility  = second <= 0 ? ViewStates.Visible : ViewStates.Invisible;
						// The custom format prints each unit followed by a literal letter; for
						// example 3725 seconds gives 0d:1h:2m:5s.
						timerText = ts.ToString (@"d\d\:h\h\:m\m\:s\s", CultureInfo.InvariantCulture);
						textViewCoinsTimer.Text = timerText;
					
						//Add Free Coins to User
						if(second <= 0 && ViewModel.IsFreeCoinsButtonClicked) {
							// Clearing the flag first means the reward is paid only once, even if
							// several zero ticks arrive.
							ViewModel.IsFreeCoinsButtonClicked = false;
							ViewModel.UserCoins += ViewModel.FreeCoins;
							soundManager.PlaySound("freecoins");
						}
					}
				}); 	
		}

		/// <summary>
		/// Spends purchased coins first and takes any shortfall from user coins. Example:
		/// PurchasedCoins 10, cost 30 gives -20, so UserCoins drops by 20 and PurchasedCoins
		/// becomes 0.
		/// </summary>
		private void calculateCoinsBalance (int minus)
		{
			ViewModel.PurchasedCoins -= minus;
			if (ViewModel.PurchasedCoins < 0) {
				ViewModel.UserCoins += ViewModel.PurchasedCoins;
				ViewModel.PurchasedCoins = 0;
			}
		}

		/// <summary>
		/// The view model handler is attached only while the activity is started, and OnStop
		/// removes it again.
		/// </summary>
		protected override void OnStart ()
		{
			base.OnStart ();
			ViewModel.PropertyChanged += viewModel_PropertyChanged;
			Flurry.Analytics.FlurryAgent.OnStartSession (this, "YOUR_FLURRY_API_KEY");
		}
		protected override void OnStop ()
		{			
			base.OnStop ();
			ViewModel.PropertyChanged -= viewModel_PropertyChanged;
			Flurry.Analytics.FlurryAgent.OnEndSession (this);
			// imageView is dropped here; setImageView looks it up again when it finds it null.
			imageView = null;
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			// The receiver is registered on every resume with the countdown service's intent
			// action.
			RegisterReceiver (this.freeCoinReceiver, new IntentFilter (FreeCoinService.INTENTSTRING));
			if (settings.IsAdsVisibleSetting && adView != null) {
				adView.Resume ();
			}

			//If user rotates or exits the game
			//Add the free coins to user
			if (!IsServiceRunning () && ViewModel.IsFreeCoinsButtonClicked) {
				// Covers a countdown that finished without UpdateTimer paying the reward. The flag
				// is cleared before paying, so the same reward is not paid twice.
				ViewModel.IsFreeCoinsButtonClicked = false;
				ViewModel.UserCoins += ViewModel.FreeCoins;
				soundManager.PlaySound ("freecoins");
			}
		}

		protected override void OnPause ()
		{
			base.OnPause ();
			if (settings.IsAdsVisibleSetting && adView != null) {
				adView.Pause ();
			}
		}

		protected override void OnDestroy ()
		{
			// The billing connection is closed before the base activity is torn down.
			Disconnect ();
			base.OnDestroy ();		
		}

		/// <summary>
		/// Reacts only to IsWrongAnswer turning true, which starts the red flash on buttonWrong.
		/// Other properties and false values are ignored.
		/// </summary>
		void viewModel_PropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsWrongAnswer") {
				if (ViewModel.IsWrongAnswer) {
					var anim = AnimationUtils.LoadAnimation (this, Resource.Animation.turn_red);
					buttonWrong.StartAnimation (anim); 
				}						
			}
		}

		/// <summary>
		/// topOffset is recomputed on every focus gain, because layout's measured height is only
		/// known after a layout pass. The first question is loaded once, and the slots are built
		/// only after the image has loaded.
		/// </summary>
		async override public void OnWindowFocusChanged (bool hasFocus)
		{
			base.OnWindowFocusChanged (hasFocus);
			if (hasFocus) {
				DisplayMetrics metrics = new DisplayMetrics ();
				WindowManager.DefaultDisplay.GetMetrics (metrics);
				this.topOffset = metrics.HeightPixels - this.layout.MeasuredHeight;

				if (this.isFirstRun) {
					this.isFirstRun = false;
					await this.setImageView ();
					resetGetVisibleInterface ();
					startEffect ();
				}
			}
		}

		/// <summary>
		/// Returns false when the view model gives no drawable name, and callers answer that with
		/// ViewModel.Back. Otherwise the name is resolved by reflection as a field of
		/// Resource.Drawable, so it must match a drawable resource name.
		/// </summary>
		async private Task<bool> setImageView ()
		{
			var result = false;
			var selectedImageName = ViewModel.GetDrawableString ();
			if (selectedImageName != null) {
				var resId = (int)typeof(Resource.Drawable).GetField (selectedImageName).GetValue (null);

				if (imageView == null) {
					this.imageView = FindViewById<ImageView> (Resource.Id.imageViewLevels);
				}
				// The previous image is detached before the new bitmap is decoded.
				imageView.SetImageDrawable (null);
				imageView.SetImageBitmap (null);
				// First we get the the dimensions of the file on disk
				BitmapFactory.Options options = await helpers.GetBitmapOptionsOfImageAsync (resId);
				// Next we delegate the decoding to a background thread				
				this.bitmapToDisplay = await helpers.LoadScaledDownBitmapForDisplayAsync (options, resId, 200, 200);
				imageView.SetImageBitmap (bitmapToDisplay);

				result = true;
			}

			return result;
		}

		/// <summary>
		/// The ImageView lets go of the bitmap before Recycle, so it never draws a recycled bitmap.
		/// The field is set to null in every case.
		/// </summary>
		private void unloadBitmap ()
		{
			if (imageView != null)
				imageView.SetImageBitmap (null);

			if (bitmapToDisplay != null)
				bitmapToDisplay.Recycle ();

			bitmapToDisplay = null;
		}

		private void startEffect ()
		{	
			bool played = soundManager.PlaySound ("start");
			// If the start sound could not be played, all sounds are reloaded. checkLanguage then
			// applies the saved locale and ends in Recreate, which rebuilds the activity.
			if(!played) {
				soundManager.ClearAllSounds ();
				helpers.LoadAllSounds ();
				checkLanguage();
			}
			var tmpTextViewList = new List<TextView> ();			
			// This makes tmpTextViewList the same list object as textViewList, so Shuffle is
			// called on the shared tile list and the list created above goes unused.
			tmpTextViewList = textViewList;
			tmpTextViewList.Shuffle ();

			foreach (var tv in tmpTextViewList) {						
				var anim = AnimationUtils.LoadAnimation (this, Resource.Animation.move_mix);
				// Each tile starts 150 ms after the one before it in the list; for example the
				// fourth tile waits 450 ms.
				anim.StartOffset = textViewList.IndexOf (tv) * 150;
				tv.StartAnimation (anim); 			
			}					
		}

		private void shareThisApp ()
		{				
			// Shares plain text containing a store listing address built from PackageName, through
			// the system chooser.
			Intent sharingIntent = new Intent (Android.Content.Intent.ActionSend);
			sharingIntent.SetType ("text/plain");			
			sharingIntent.PutExtra (Android.Content.Intent.ExtraText, string.Format ("http://play.google.com/store/apps/details?id={0}", PackageName));
			StartActivity (Intent.CreateChooser (sharingIntent, Resources.GetString (Resource.String.app_share)));				
		}     

		private void askFacebook ()
		{		
			// The ad row is hidden only while the decor view is drawn into the bitmap, which keeps
			// the banner out of the screenshot.
			layoutAdmob.Visibility = ViewStates.Invisible;

			View rootView = this.Window.DecorView;
			Bitmap screenshot = Bitmap.CreateBitmap (rootView.Width, rootView.Height, Bitmap.Config.Argb8888);
			Canvas canvas = new Canvas (screenshot);
			rootView.Draw (canvas);
			layoutAdmob.Visibility = ViewStates.Visible;		

			// The screenshot is saved to the media store with CurrentFileName as its title, and
			// the returned content URI string is what gets shared.
			String uri = MediaStore.Images.Media.InsertImage (ContentResolver, screenshot, ViewModel.CurrentFileName, null);

			Android.Net.Uri bmpUri = Android.Net.Uri.Parse (uri);
			Intent sharingIntent = new Intent (Android.Content.Intent.ActionSend);
			sharingIntent.SetType ("image/*");
			sharingIntent.PutExtra (Android.Content.Intent.ExtraStream, bmpUri);
			StartActivity (Intent.CreateChooser (sharingIntent, Resources.GetString (Resource.String.app_share)));				
		}

		private void solveQuestion ()
		{						
			// Passing true clears every filled slot, exposed ones included, so the whole answer is
			// re-entered from the tiles in order.
			cleanEditText (true);
			// Words are joined without separators to match the slot order; for example ["AB","CD"]
			// gives ABCD. Each fill hides its tile, so a repeated letter is taken from the next
			// matching visible tile.
			string singleAnswer = String.Join("",ViewModel.CurrentAnswer);		
			foreach (char c in singleAnswer) {
				foreach (var tv in textViewList) {
					if (tv.Visibility == ViewStates.Visible && c.ToString () == tv.Text) {
						// For each character in the answer, fill the edit text						
						fillEditText (tv.Text, tv, true);
						// We break that inner loop so that it does not go through all the possibilities in textViewList (eg. words can contain duplicate characters)
						break; 
					}
				}
			}						
		}	

		private void removeLetters ()
		{			
			// Unexposed slots are emptied first, so their tiles are visible again before
			// HideTextView decides which tiles to hide.
			cleanEditText ();		

			ViewModel.AnswerRemoveLetters = ViewModel.AnswerExcludingExposed;

			foreach (var tv in textViewList) {
				if(tv.Visibility == ViewStates.Visible && ViewModel.HideTextView(tv.Text))
					tv.Visibility = ViewStates.Invisible;
			}
			// This flag hides the remove-letters option the next time the hint dialog opens.
			ViewModel.LettersRemoved = true;
		}

		/// <summary>
		/// Returns true after passing the first visible tile whose letter is in the answer to
		/// fillExposedEditText. Returns false when no such tile exists, and the caller then charges
		/// nothing.
		/// </summary>
		private bool exposeALetter ()
		{			
			cleanEditText ();
			foreach (var tv in textViewList) {									
				if(tv.Visibility == ViewStates.Visible && ViewModel.CheckLetterInAnswer(tv.Text)) {
					var textViewIdName = Resources.GetResourceEntryName (tv.Id);
					// The tile's number is read from its resource entry name after the first eight
					// characters. For a name such as textView12 the number is 12, and the letter
					// is read from ScrambledAnswer[11].
					var index = Int32.Parse(textViewIdName.Substring(8));
					fillExposedEditText(ViewModel.ScrambledAnswer[index-1],tv);
					return true;
				}
			}
			return false;	
		}

		/// <summary>
		/// With isSolving false, slots tagged as exposed keep their letters; with true, every
		/// non-empty slot is cleared.
		/// </summary>
		private void cleanEditText (bool isSolving = false)
		{
			//Clean up any EditText that does not have tag exposed
			foreach (var et in editTextList) {
				if (isSolving) {
					if (!string.IsNullOrEmpty (et.Text)) {						
						cleaningEditText (et);
					}
				} else {
					if (et.Tag == null && !string.IsNullOrEmpty (et.Text)) {						
						cleaningEditText (et);
					}
				}
			}
		}

		/// <summary>
		/// Empties one slot and writes a space at its index in UserAnswer so later indices keep
		/// their positions; clearing index 2 of ABXC gives AB C. It then finds the source tile
		/// through the value in textToEditDict and flies the letter back.
		/// </summary>
		private void cleaningEditText(EditText editText) {
			ViewModel.IsWrongAnswer = false;
			editText.Text = "";	
			var editTextIndex = editTextList.IndexOf(editText);
			StringBuilder sb = new StringBuilder(ViewModel.UserAnswer);
			sb[editTextIndex] = ' ';
			ViewModel.UserAnswer = sb.ToString();									
			var key = textToEditDict.FirstOrDefault (x => x.Value == editText.Id).Key;			
			foreach (var tv in textViewList) {
				if (tv.Id == key) {
					textToEditDict.Remove (tv.Id);					
					translateEditView (tv, editText);
					// The tile is shown at once here. In the slot click handler, the tile
					// reappears only at the end of the flight.
					tv.Visibility = ViewStates.Visible;
					break;
				}
			}
		}

		private void setupTextViewClick ()
		{
			foreach (var tv in textViewList) {				
				// Tile clicks are ignored during a flight. Otherwise the tile's letter is taken
				// from ScrambledAnswer by the number in its resource name and placed in the first
				// empty slot.
				tv.Click += delegate(object sender, EventArgs e) {
					if(animSet != null) {
						return;					
					}
					var textViewIdName = Resources.GetResourceEntryName (tv.Id);
					var index = Int32.Parse(textViewIdName.Substring(8));
					fillEditText(ViewModel.ScrambledAnswer[index-1],tv);
				};
			}
		}

		/// <summary>
		/// Rebuilds the board for the current question. All tiles are shown, the mapping is
		/// cleared, old slots are removed and new ones are inflated for the positions
		/// isEditTextVisible accepts.
		/// </summary>
		private void resetGetVisibleInterface ()
		{
			ll1 = FindViewById<LinearLayout> (Resource.Id.linearLayout1);
			ll2 = FindViewById<LinearLayout> (Resource.Id.linearLayout2);
			ll3 = FindViewById<LinearLayout> (Resource.Id.linearLayout3);

			//Unhide all text views
			foreach (var tv in textViewList) {					
				tv.Visibility = ViewStates.Visible;					
			}

			//Reset dictionary
			textToEditDict.Clear ();

			//Remove all edit texts
			removeEditTexts ();
			editTextList.Clear ();
			//Get answer possibity
			for(int i=0;i < 27;i++) {											
				if(isEditTextVisible(i+1)) {
					var tempEditText = (EditText)li.Inflate (Resource.Layout.EditText, null);
					tempEditText.Id = i+1000;
					tempEditText.SetTypeface (Typeface.CreateFromAsset (Assets, "Fonts/underwood_champion.ttf"), TypefaceStyle.Bold);
					tempEditText.SetTextColor(Color.Rgb(211, 211, 172));

					if(i < 9) {
						ll1.AddView(tempEditText);
					}
					else if(i >= 9  && i < 18){
						ll2.AddView(tempEditText);
					}else {
						ll3.AddView(tempEditText);
					}
					editTextList.Add (tempEditText);
				}				
			}

			foreach (var et in editTextList) {				
				// Tapping a filled slot sends its letter back unless the slot is exposed or a
				// flight is running. Unlike cleaningEditText, this leaves the tile invisible until
				// translateEditView's end handler shows it.
				et.Click += delegate(object sender, EventArgs e) {
					if(animSet != null) {
						return;					
					}

					if(!string.IsNullOrEmpty(et.Text)) {
						if(et.Tag != null) {
							return;					
						}
						ViewModel.IsWrongAnswer = false;
						et.Text = "";
						var editTextIndex = editTextList.IndexOf(et);
						StringBuilder sb = new StringBuilder(ViewModel.UserAnswer);
						// A space keeps the other slots' characters at their indices in
						// UserAnswer.
						sb[editTextIndex] = ' ';
						ViewModel.UserAnswer = sb.ToString();
						var key = textToEditDict.FirstOrDefault (x => x.Value == et.Id).Key;

						foreach (var tv in textViewList) {
							if (tv.Id == key) {
								textToEditDict.Remove (tv.Id);
								translateEditView (tv, et);
								break;
							}
						}
					}
				};				
			}
			// The rows' background colour is reset and each row is redrawn after its slots change.
			ll1.SetBackgroundColor (Resources.GetColor(Resource.Color.background));
			ll1.Invalidate ();
			ll2.SetBackgroundColor (Resources.GetColor(Resource.Color.background));
			ll2.Invalidate ();
			ll3.SetBackgroundColor (Resources.GetColor(Resource.Color.background));
			ll3.Invalidate ();
		}

		/// <summary>
		/// Starts the floating letter at the slot's position, moves it by the slot-to-tile offset
		/// and fades it in over 100 ms. If animSet already exists, the new translate and fade are
		/// added to it and the handlers are attached again.
		/// </summary>
		private void translateEditView(TextView textView, EditText editText) {
			soundManager.PlaySound ("back"); 
			var locationEdit = new Int32[2];	
			editText.GetLocationOnScreen (locationEdit);		
			var locationText = new Int32[2];	
			textView.GetLocationOnScreen (locationText);	
			animTextView.Text = textView.Text;
			var layoutParams = new RelativeLayout.LayoutParams (RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
			layoutParams.LeftMargin = locationEdit [0];
			// Screen coordinates become margins inside layout. With a 1920 px tall screen and
			// layout measured at 1800 px, topOffset is 120, so a slot at screen y 900 gets top
			// margin 780; in the translate delta the topOffset terms cancel.
			layoutParams.TopMargin = locationEdit [1]-topOffset;
			animTextView.LayoutParameters = layoutParams;	
			if(animSet == null) {
			     animSet = new AnimationSet(false);
			}

			var translate = new TranslateAnimation (0,(float)locationText[0]-locationEdit[0],0,(float)locationText[1]-topOffset-(locationEdit[1]-topOffset));
			translate.Duration = 100;
			var fade = new AlphaAnimation (0.0f, 1.0f);
			fade.Duration = 100;
			animSet.AddAnimation (translate);
			animSet.AddAnimation (fade);

			//Attach event handlers
			animSet.AnimationStart += (object sender, Animation.AnimationStartEventArgs e) => {
				animTextView.Visibility = ViewStates.Visible;
			};

			animSet.AnimationEnd += (object sender, Animation.AnimationEndEventArgs e) => {						
				textView.Visibility = ViewStates.Visible;	
				animTextView.Visibility = ViewStates.Gone;
				animSet = null;
			};					

			animTextView.StartAnimation (animSet);		
		}

		/// <summary>
		/// Works like translateEditView in reverse: the letter starts at the tile, flies to the
		/// slot and fades out. The slot's text is only written in the end handler.
		/// </summary>
		private void translateTextView(TextView textView, EditText editText , string word ) {
			soundManager.PlaySound ("swish"); 
			var locationEdit = new Int32[2];
			editText.GetLocationOnScreen (locationEdit);		
			var locationText = new Int32[2];	
			textView.GetLocationOnScreen (locationText);

			animTextView.Text = textView.Text;
			var layoutParams = new RelativeLayout.LayoutParams (RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
			layoutParams.LeftMargin = locationText [0];
			layoutParams.TopMargin = locationText [1]-topOffset;
			animTextView.LayoutParameters = layoutParams;
			if(animSet == null) {
				animSet = new AnimationSet(false);
			}
			var translate = new TranslateAnimation (0,(float)locationEdit[0]-locationText[0],0,(float)locationEdit[1]-topOffset-(locationText[1]-topOffset));
			translate.Duration = 100;
			var fade = new AlphaAnimation (1.0f, 0.0f);
			fade.Duration = 100;
			animSet.AddAnimation (translate);
			animSet.AddAnimation (fade);

			//Attach event handlers
			animSet.AnimationStart += (object sender, Animation.AnimationStartEventArgs e) => {				
				animTextView.Visibility = ViewStates.Visible;
			};

			// Captured before the flight starts, after the caller has already added the new letter
			// to UserAnswer. When it fills every slot, the check waits 50 ms in delayCheckAnswer;
			// otherwise checkAnswer runs at once and returns because the board is not full.
			string trimAnswer = ViewModel.UserAnswer.Replace (" ", "");
			animSet.AnimationEnd += async (object sender, Animation.AnimationEndEventArgs e) => {	
				editText.Text = word;	
				animTextView.Visibility = ViewStates.Gone;		
				animSet = null;		

				if (trimAnswer.Length == editTextList.Count) {
					await delayCheckAnswer ();
				} else {
					checkAnswer ();
				}		

				ShakeHint();
			};		

			animTextView.StartAnimation (animSet);
		}
	
		async private Task delayCheckAnswer ()
		{
			await Task.Delay (50);
			checkAnswer ();
		}

		/// <summary>
		/// Shakes only on even question numbers, and only while the hint dialog has not been
		/// opened. rand.Next(0,3) returns 0, 1 or 2, so one call in three shakes the button.
		/// </summary>
		private void ShakeHint()
		{
			if (!ViewModel.IsHintClicked && ViewModel.QuestionNo % 2 == 0) {
				if (rand.Next (0, 3) == 0) { // 33.3% chance of shaking bulb				
					btnHint.StartAnimation (AnimationUtils.LoadAnimation (this, Resource.Animation.shake_once));
				}
			}
		}

		/// <summary>
		/// Places an exposed letter in the slot chosen by GetLetterIndexInAnswer rather than the
		/// first empty one; -1 means there is no slot and nothing changes. The Exposed tag and
		/// orange text are what cleanEditText and the slot click handler use to keep the letter in
		/// place.
		/// </summary>
		private void fillExposedEditText(string letter , TextView textView) {
			var answerEditTextIndex = ViewModel.GetLetterIndexInAnswer(letter);
			if (answerEditTextIndex != -1) {
				var et = editTextList [answerEditTextIndex];				
				et.Tag = "Exposed";
				et.SetTextColor (Color.ParseColor ("#ff7e00"));
				textView.Visibility = ViewStates.Invisible;
				
				textToEditDict.Add (textView.Id, et.Id);											

				Mvx.Trace("Exposed Before {0}",ViewModel.UserAnswer);
				// An empty UserAnswer becomes the letter, an index past its end appends it, and
				// otherwise the character at that index is replaced; for example A C with index 1
				// gives AXC.
				if (string.IsNullOrEmpty (ViewModel.UserAnswer)) {
					ViewModel.UserAnswer = letter;
				} else if (answerEditTextIndex > ViewModel.UserAnswer.Length - 1) {
					ViewModel.UserAnswer = ViewModel.UserAnswer + letter;
				} else {
					StringBuilder sb = new StringBuilder(ViewModel.UserAnswer);
					sb[answerEditTextIndex] = Convert.ToChar(letter);
					ViewModel.UserAnswer = sb.ToString();
				}			
				Mvx.Trace("Exposed After {0}",ViewModel.UserAnswer);
				translateTextView(textView, et,letter);
			}
		}

		/// <summary>
		/// Fills the first empty slot in row order with the tile's letter and updates UserAnswer
		/// the same way as fillExposedEditText. If the tile is already in textToEditDict, Add
		/// throws and the method returns.
		/// </summary>
		private void fillEditText (string word, TextView textView, bool isSolving = false )
		{					
			foreach (var et in editTextList) {
				if (string.IsNullOrEmpty (et.Text)) {
					textView.Visibility = ViewStates.Invisible;

					try {
						textToEditDict.Add (textView.Id, et.Id);
					} catch {
						return;
					}

					var editTextIndex = editTextList.IndexOf (et);
					Mvx.Trace("Before UserAnswer {0} ",ViewModel.UserAnswer);
					if (string.IsNullOrEmpty (ViewModel.UserAnswer)) {
						ViewModel.UserAnswer = word;
					} else if (editTextIndex > ViewModel.UserAnswer.Length - 1) {
						ViewModel.UserAnswer = ViewModel.UserAnswer + word;
					}  else {
						StringBuilder sb = new StringBuilder(ViewModel.UserAnswer);
						sb[editTextIndex] = Convert.ToChar(word);
						ViewModel.UserAnswer = sb.ToString();
					}
					Mvx.Trace("After UserAnswer {0} ",ViewModel.UserAnswer);
					//Solving Question
					if (isSolving) {
						// When solving, the slot is written directly and checked without a flight,
						// and the floating letter is set to Gone.
						et.Text = word;
						checkAnswer ();
						
						animTextView.Visibility = ViewStates.Gone;
						break;
					} else {
						translateTextView (textView, et,word);
					}					
					break;
				} 
			}
		}	

		private void checkAnswer ()
		{
			if (string.IsNullOrEmpty (ViewModel.UserAnswer)) {
				return;
			}

			var trimAnswer = ViewModel.UserAnswer.Replace (" ", "");
			Mvx.Trace("trimAnswer {0}",trimAnswer);
			// Only a full board is judged; a partial answer returns without any effect.
			if (trimAnswer.Length == editTextList.Count) {
				if (ViewModel.CheckAnswer ()) {
					soundManager.PlaySound ("angelic");					
					var dialog = new Dialog (this, Resource.Style.CustomDialog);					
					dialog.Window.RequestFeature (WindowFeatures.NoTitle);
					dialog.Window.SetBackgroundDrawable (new ColorDrawable (Color.Transparent));
					dialog.Window.Attributes.WindowAnimations = Resource.Style.DialogFadeInAnimation;					
					dialog.SetContentView (Resource.Layout.DialogNextQuestion);

					// On the last question of the level, the dialog shows the congratulation text
					// instead.
					if(ViewModel.QuestionNo == ViewModel.GetLevelImageCount-1) {
						var textViewQuestion = (TextView)dialog.FindViewById (Resource.Id.textViewQuestion);
						textViewQuestion.Text = Resources.GetText (Resource.String.dialog_message_success_congrats);
					}

					var textViewAnswer = (TextView)dialog.FindViewById (Resource.Id.textViewAnswer);		
					// Lists every accepted answer, with words joined by spaces and answers
					// separated by commas; ["RED","SUN"] and ["SUN"] show RED SUN, SUN.
					textViewAnswer.Text = string.Join(", ",ViewModel.LevelAnswers [ViewModel.QuestionNo].Select(item => string.Join(" ",item)));

					#pragma warning disable 0219 // Ignore unused warning
					var resId = (int)typeof (Resource.Drawable).GetField (ViewModel.CurrentFileName).GetValue (null);
					#pragma warning restore 0219

					var txtAwardedCoins = (TextView)dialog.FindViewById (Resource.Id.txtAwardedCoins);		
					txtAwardedCoins.Text = String.Format("+ {0}",ViewModel.AwardedCoins);
					// The awarded coins are credited as soon as the dialog is built, before the
					// player closes it.
					ViewModel.UserCoins += ViewModel.AwardedCoins;

					var layout = (ViewGroup)dialog.FindViewById (Resource.Id.layoutConstraint);
					CustomFont customFont = new CustomFont (this);
					customFont.SetFont (layout);	

					var btnClose = (Button)dialog.FindViewById (Resource.Id.dialogButtonOK);
					
					// Closing and cancelling both unload the old bitmap and load the next image.
					// If no image is left, ViewModel.Back is called instead.
					btnClose.Click +=  async delegate(object sender, EventArgs e) {							
						unloadBitmap ();
						dialog.Dismiss ();		
						if(await this.setImageView()) {
							resetGetVisibleInterface ();
							startEffect();
							showInterstitial(); //fullpage ad
						} else {
							ViewModel.Back ();
						}
					};											

					dialog.CancelEvent +=  async (sender, e) => {							
						unloadBitmap ();
						if(await this.setImageView()) {
							resetGetVisibleInterface ();
							startEffect();
							showInterstitial();//fullpage ad
						} else {
							ViewModel.Back ();
						}
					};

					// The increment comes before Show, so QuestionNo already holds the next
					// question's index when the close handlers and showInterstitial run.
					ViewModel.QuestionNo++;
					dialog.Show ();

				} else {
					// Setting IsWrongAnswer also starts the buttonWrong flash through
					// viewModel_PropertyChanged. FillAfter keeps the shake's end state on every
					// slot.
					ViewModel.IsWrongAnswer = true;
					soundManager.PlaySound ("wrong");
					var anim = AnimationUtils.LoadAnimation (this, Resource.Animation.shake_once);
					anim.FillAfter = true;
					foreach (var et in editTextList) {						
						et.StartAnimation (anim); 						
					}		
				}				
			}
		}

		/// <summary>
		/// Takes a 1-based position among the 27 slots; each word, up to three, starts a new row of
		/// nine. A position is used when it falls within its row's word length, and any word count
		/// other than 2 or 3 is treated as a single word.
		/// </summary>
		private bool isEditTextVisible(int index) {
			if(ViewModel.CurrentAnswer.Count == 3) {
				var firstWord = ViewModel.CurrentAnswer[0];
				var secondWord = ViewModel.CurrentAnswer[1];
				var thirdWord = ViewModel.CurrentAnswer[2];

				if(index <= firstWord.Length || (index > 9 && index <= secondWord.Length+9 ) || (index > 18 && index <= thirdWord.Length+18 )) {
					return true;
				} else {
					return false;
				}
			}
			else if(ViewModel.CurrentAnswer.Count == 2) {
				var firstWord = ViewModel.CurrentAnswer[0];
				var secondWord = ViewModel.CurrentAnswer[1];

				if(index <= firstWord.Length || (index > 9 && index <= secondWord.Length+9 )) {
					return true;
				} else {
					return false;
				}

			} else {
				var firstWord = ViewModel.CurrentAnswer[0];

				if(index <= firstWord.Length) {
					return true;
				} else {
					return false;
				}
			}
		}

		/// <summary>
		/// Walks the view tree depth first and collects views whose Java class is exactly
		/// android.widget.TextView, so subclasses such as Button and EditText are left out. The
		/// level name TextView is skipped as well.
		/// </summary>
		private void getTextViews (ViewGroup parent)
		{
			var textViewExclude = FindViewById<TextView> (Resource.Id.textViewImagesLevelName);
			for (int i = 0; i < parent.ChildCount; i++) {
				View child = parent.GetChildAt (i);
				if (child.Class.Name == "android.widget.TextView" && child.Id != textViewExclude.Id) {
					textViewList.Add ((TextView)child);
				} else if (child is ViewGroup) {
					getTextViews ((ViewGroup)child);			
				}
			}
		}

		/// <summary>
		/// Looks up the three rows again and removes every child, so the slots of the previous
		/// question disappear before new ones are added.
		/// </summary>
		private void removeEditTexts ()
		{
			ll1 = FindViewById<LinearLayout> (Resource.Id.linearLayout1);
			ll2 = FindViewById<LinearLayout> (Resource.Id.linearLayout2);
			ll3 = FindViewById<LinearLayout> (Resource.Id.linearLayout3);	

			ll1.RemoveAllViews();
			ll2.RemoveAllViews();
			ll3.RemoveAllViews ();
		}

		private void customizeFont ()
		{		
			customFont = new CustomFont (this);
			customFont.SetFont (layout);		
		}		

		private void createBannerAd ()
		{
			// The banner is created only when ads are enabled and a network is active at creation
			// time. The emulator and every id in Constants.TestDevices are registered as test
			// devices.
			if (settings.IsAdsVisibleSetting && isConnected()) {
				this.adView = new AdView (this) {
					AdSize = AdSize.SmartBanner,
					AdUnitId = "YOUR_ADMOB_BANNER_AD_UNIT_ID"
				};
				var adRequestbuilder = new AdRequest.Builder ().AddTestDevice (AdRequest.DeviceIdEmulator);
				foreach (var deviceId in Constants.TestDevices) {
					adRequestbuilder.AddTestDevice (deviceId);
				}
				adView.LoadAd (adRequestbuilder.Build ());
				layoutAdmob.AddView (adView);
			}
		}

		private void createInterstitial ()
		{
			// The interstitial is built and loaded under the same ad and network conditions as the
			// banner, so finalAd stays null otherwise.
			if (settings.IsAdsVisibleSetting && isConnected()) {
				finalAd = AdWrapper.ConstructFullPageAdd (this, "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID");
				intlistener = new InterstitialListerner ();
				finalAd.AdListener = intlistener;
				AdWrapper.CustomBuild (finalAd);
			}
		}

		private void showInterstitial ()
		{
			// Interstitial 
			if (settings.IsAdsVisibleSetting && (this.ViewModel.QuestionNo + 1) % 3 == 0 && isConnected() && finalAd != null && finalAd.IsLoaded) {
				finalAd.Show ();
			}	
		}

		/// <summary>
		/// Inflates the floating letter and adds it to layout hidden, at margins 0,0. The flight
		/// methods then move it by replacing its layout parameters.
		/// </summary>
		private void createTempTextView ()
		{			
			animTextView = (TextView)li.Inflate (Resource.Layout.TextviewAnim, null);
			var layoutParams = new RelativeLayout.LayoutParams (RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
			layoutParams.LeftMargin = 0;
			layoutParams.TopMargin = 0;
			layout.AddView (animTextView , layoutParams);		
			animTextView.Visibility = ViewStates.Gone;
		}

		 async override public void OnBackPressed ()
		{
			string titleResource = "dialogtitle_game_exit";
			string messageResource = "dialogmessage_game_exit";
			// The game closes only after the player confirms in the exit dialog.
			bool result = await Mvx.Resolve<IUserInteraction> ().ConfirmAsync (messageResource, titleResource);
			if (result) {
				Finish ();
			} 				
		} 			

		protected override void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			Console.WriteLine ("OnActivityResult() called");
			base.OnActivityResult (requestCode, resultCode, data);
			Console.WriteLine ("OnActivityResult() resultCode " + resultCode);
			// The purchase handler is subscribed just before the billing handler processes the
			// result. HandleOnProductPurchased unsubscribes itself on its first call.
			BillingConnection.BillingHandler.OnProductPurchased += HandleOnProductPurchased;
			BillingConnection.BillingHandler.HandleActivityResult (requestCode, resultCode, data);
		}

		void HandleOnProductPurchased (int response, Purchase purchase, string purchaseData, string purchaseSignature)
		{
			BillingConnection.BillingHandler.OnProductPurchased -= HandleOnProductPurchased;
			Console.WriteLine ("HandleOnProductPurchased PurchaseState: " + purchase.PurchaseState);
			// Only a Purchased state is acted on: the product id is stored on inAppPurchase and
			// the purchase is consumed, which credits its coins.
			if (purchase.PurchaseState == PurchaseState.Purchased) {
				inAppPurchase.ProductId = purchase.ProductId;	
				Console.WriteLine ("consumePurchase (purchase) from HandleOnProductPurchased");
				consumePurchase (purchase);
			}
		}

		/// <summary>
		/// Starts a store purchase only when the inventory is loaded and contains the key;
		/// otherwise the call has no effect.
		/// </summary>
		public void BuyItem (string key)
		{
			if (products != null) {
				var product = products.FirstOrDefault (x => x.ProductId == key);
				if (product != null) {					
					BillingConnection.BillingHandler.BuyProduct (product);
				}
			}
		}

		private bool isConnected ()
		{
			ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService ("connectivity");
			NetworkInfo networkInfo = connectivityManager.ActiveNetworkInfo;

			// True only when an active network exists and reports itself connected.
			return (networkInfo != null && networkInfo.IsConnected);
		}

		public void Connect ()
		{
			// If they're offline, don't attempt a connection to the Play Store at all...
			if (!isConnected ()) {
				return;
			}

			// Any open connection is closed first, so each call starts from one fresh connection.
			Disconnect ();
						
			billingConnection = new InAppBillingServiceConnection (this, "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY");

			BillingConnection.Connect ();
			// Error handlers are attached to the new BillingHandler only after the connection
			// reports success, and then the inventory is loaded.
			BillingConnection.OnConnected += async delegate {
				Console.WriteLine ("Connected!!");
				IsConnected = true;
				// Wire-up the events to get callbacks from the billing service
				BillingConnection.BillingHandler.OnGetProductsError += HandleGetProductsError;
				BillingConnection.BillingHandler.OnInvalidOwnedItemsBundleReturned += HandleInvalidOwnedItemsBundle;
				BillingConnection.BillingHandler.OnProductPurchasedError += HandleProductPurchaseError;
				BillingConnection.BillingHandler.OnPurchaseConsumedError += HandleProductConsumeError;
				BillingConnection.BillingHandler.InAppBillingProcesingError += HandleProcessingError;							
				await getInventory();
			};
		
		}

		public void Disconnect ()
		{
			// Acts only on a live connection and resets the connection and error state afterwards.
			if (BillingConnection != null && BillingConnection.Connected) {
				BillingConnection.Disconnect ();

				IsConnected = false;
				ErrorMessage = "";
				IsError = false;
				Console.WriteLine ("Disconnect()");
			}
		}

		/// <summary>
		/// Does nothing without a live connection. Otherwise every owned product returned by the
		/// billing handler is consumed and credited; with none owned, the restore-failed alert is
		/// shown.
		/// </summary>
		public void UpdatePurchasedItems ()
		{
			if (!IsConnected) {
				return;
			}

			Console.WriteLine ("UpdatePurchasedItems ()");

			var purchases = BillingConnection.BillingHandler.GetPurchases (ItemType.Product);			
			if(purchases.Count > 0) {
			    foreach (var purchase in purchases) {
					Console.WriteLine("consumePurchase (purchase)");
				    consumePurchase (purchase); 
			    }
			}
			else { // Display restore certain products fail message
				var titleResource = "dialogtitle_purchase_restorefail";
				var messageResource = "dialogmessage_purchase_restorefail";							
				Mvx.Resolve<IUserInteraction> ().Alert (messageResource, null, titleResource, "OK");
			}
		}	

		/// <summary>
		/// Holds the product id of the last purchase consumed successfully.
		/// </summary>
		public string ProductId { get; set; }

		public bool IsConnected { get; set; }

		public bool IsError { get; set; }

		public string ErrorMessage { get; set; }

		/// <summary>
		/// Same flow as HandleOnProductPurchased, except that the product id is not stored on
		/// inAppPurchase.
		/// </summary>
		private void handleOnProductPurchased (int response, Purchase purchase, string purchaseData, string purchaseSignature)
		{
			BillingConnection.BillingHandler.OnProductPurchased -= handleOnProductPurchased;
			Console.WriteLine ("handleOnProductPurchased PurchaseState: " + purchase.PurchaseState);
			if (purchase.PurchaseState == PurchaseState.Purchased) {
				Console.WriteLine ("consumePurchase (purchase) from handleOnProductPurchased");
				consumePurchase (purchase);
			}
		}

		/// <summary>
		/// Each billing error handler looks up a string resource by name at run time, stores it in
		/// ErrorMessage and sets IsError.
		/// </summary>
		private void HandleGetProductsError (int responseCode, Bundle ownedItems)
		{
			ErrorMessage = Resources.GetText (Resources.GetIdentifier ("alert_iap_getproducterror", "string", PackageName));
			IsError = true;
		}

		private void HandleInvalidOwnedItemsBundle (Bundle ownedItems)
		{
			ErrorMessage = Resources.GetText (Resources.GetIdentifier ("alert_iap_returned", "string", PackageName));
			IsError = true;
		}

		private void HandleProductPurchaseError (int responseCode, string sku)
		{
			var message = Resources.GetText (Resources.GetIdentifier ("alert_iap_purchaseerror", "string", PackageName));
			ErrorMessage = String.Format ("{0} {1}", message, sku);
			IsError = true;
		}

		private void HandleProductConsumeError (int responseCode, string token)
		{
			ErrorMessage = Resources.GetText (Resources.GetIdentifier ("alert_iap_consumeerror", "string", PackageName));
			IsError = true;
		}

		private void HandleProcessingError (string message)
		{
			var text = Resources.GetText (Resources.GetIdentifier ("alert_iap_processingerror", "string", PackageName));
			ErrorMessage = String.Format ("{0} {1}", text, message);
			IsError = true;
		}

		private void consumePurchase (Purchase purchase)
		{
			// Coins are credited only after the store confirms consumption. A pack's coins go to
			// PurchasedCoins, which calculateCoinsBalance spends before UserCoins, and the ad
			// setting is switched off.
			var success = BillingConnection.BillingHandler.ConsumePurchase (purchase);
			if (success) {
				Console.WriteLine ("consumePurchase: " + purchase.ProductId);												
				switch (purchase.ProductId) {
				case "tekaartiskorea.coinsforsale1":
					ViewModel.PurchasedCoins += ViewModel.CoinsForSale1;
					settings.IsAdsVisibleSetting = false;
					break;
				case "tekaartiskorea.coinsforsale2":
					ViewModel.PurchasedCoins += ViewModel.CoinsForSale2;
					settings.IsAdsVisibleSetting = false;
					break;
				case "tekaartiskorea.coinsforsale3":
					ViewModel.PurchasedCoins += ViewModel.CoinsForSale3;
					settings.IsAdsVisibleSetting = false;
					break;
				case "tekaartiskorea.coinsforsale4":
					ViewModel.PurchasedCoins += ViewModel.CoinsForSale4;
					settings.IsAdsVisibleSetting = false;
					break;
				}

				Console.WriteLine ("ConsumePurchase() successful");
				// An unrecognised product id credits nothing but is still recorded here.
				ProductId = purchase.ProductId;
			} else {
				ErrorMessage = String.Format (String.Format ("There was an error while consuming {0}. Please restart the app and return to this page again.", purchase.ProductId));
				IsError = true;
			}
		}

		async private Task getInventory ()
		{
			// Queries the four coin products. An empty result leaves products as an empty list, so
			// BuyItem finds nothing to buy.
			products = await BillingConnection.BillingHandler.QueryInventoryAsync (new List<string> {
				"tekaartiskorea.coinsforsale1",
				"tekaartiskorea.coinsforsale2",
				"tekaartiskorea.coinsforsale3",
				"tekaartiskorea.coinsforsale4"
			}, ItemType.Product);

			if (products.Count == 0) {
				Console.WriteLine ("No products available.");
				return;
			}

			// Each returned product's localized price text replaces the label of its buy button.
			foreach (var product in products) {
				if (product.ProductId == "tekaartiskorea.coinsforsale1") {
					btnCoins1.Text = product.Price;
				} else if (product.ProductId == "tekaartiskorea.coinsforsale2") {
					btnCoins2.Text = product.Price;
				} else if (product.ProductId == "tekaartiskorea.coinsforsale3") {
					btnCoins3.Text = product.Price;
				} else if (product.ProductId == "tekaartiskorea.coinsforsale4") {
					btnCoins4.Text = product.Price;
				}
			}

			Console.WriteLine ("Products Available ( " + products.Count + " ) : ");
		}

		public InAppBillingServiceConnection BillingConnection { get { return billingConnection; } }
			
		private void checkLanguage ()
		{			
			// Uses the en-US locale for the default setting and ms otherwise. The locale becomes
			// the process default and is applied to the base context's resources, then Recreate
			// rebuilds the activity so layouts load with the new resources.
			string language = settings.IsDefaultLanguageSetting ? "en-US" : "ms";
			var locale = new Java.Util.Locale (language);
			Java.Util.Locale.Default = locale;
			var config = new Android.Content.Res.Configuration {
				Locale = locale
			};
			this.BaseContext.Resources.UpdateConfiguration (config, this.BaseContext.Resources.DisplayMetrics);				
			Recreate ();
		}
			
		private bool IsServiceRunning ()
		{
			// Lists the running services, lowercases each ShortClassName and looks for the
			// lowercase full class name of FreeCoinService.
			var manager = (ActivityManager)GetSystemService (Context.ActivityService);			
			var services = manager.GetRunningServices (int.MaxValue)
				.Select (service => service.Service.ShortClassName.ToLower ())
					.ToList ();
			return services.Contains ("tekaartiskorea.droid.services.freecoinservice");
		}

		/// <summary>
		/// Typed access to the MvvmCross view model. The cast throws if the bound view model is not
		/// a GameViewModel.
		/// </summary>
		public GameViewModel ViewModel {
			get { return (GameViewModel)base.ViewModel; }
		}
	}
}
