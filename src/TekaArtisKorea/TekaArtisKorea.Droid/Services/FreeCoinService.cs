/*
 * Counts down once per second inside an Android service and broadcasts each remaining value in the
 * "countdown" extra. FreeCoinReceiver casts its context to GameView and forwards the value to
 * UpdateTimer, so it only works when received in a GameView.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Cirrious.CrossCore;
using CelebGame.Core.Services;

namespace TekaArtisKorea.Droid.Services
{
	public class FreeCoinReceiver : BroadcastReceiver
	{
		public override void OnReceive(Context context, Intent intent)
		{
			((GameView)context).UpdateTimer(intent.GetIntExtra("countdown", -1));		
		}
	}

	[Service]
	public class FreeCoinService : Service
	{

		static string TAG = "FreeCoinService";
		public static string INTENTSTRING = "com.weldeno.tekakoreacoin";

		
		Intent intent = new Intent(INTENTSTRING);
		/// <summary>
		/// This field initializer runs when the service is constructed, so Mvx must already be set
		/// up by then.
		/// </summary>
		int countdownLength = Mvx.Resolve<IGameHelper>().FreeCoinsDuration;

		System.Threading.Timer _timer;
		int countdown;

		public override void OnStart(Intent intent, int startId)
		{
			base.OnStart(intent, startId);
			Android.Util.Log.Debug(TAG, "FreeCoinService started");

			countdown = countdownLength;

			StartCountdown();

		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			// Tears down the timer; StopSelf in the callback leads here once the count reaches
			// zero.
			_timer.Dispose();
			countdown = countdownLength;
			Android.Util.Log.Debug(TAG, "FreeCoinService stopped");
		}

		public void StartCountdown()
		{

			// A due time of 0 makes the first tick fire at once, on a thread-pool thread. With a
			// duration of 60, it broadcasts 59 down to 0 and then stops itself.
			_timer = new System.Threading.Timer((o) =>
			{
				countdown--;
				intent.PutExtra("countdown", countdown);
				SendBroadcast(intent);

				if (countdown <= 0)
				{
                    StopSelf();
				}


			}, null, 0, 1000);

		}

		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			return base.OnStartCommand(intent, flags, startId);
		}

		public override IBinder OnBind(Intent intent)
		{
			return null;
		}


	}
}
