using System.Collections.Generic;

namespace  TekaArtisKorea.Droid
{
	public static class Constants
	{
		#region Test Devices for Ad Testing
		const string TestDeviceID = "TEST_DEVICE_ID_1";
		const string TestDeviceID2 = "TEST_DEVICE_ID_2";
		const string TestDeviceID3 = "TEST_DEVICE_ID_3";
		const string TestDeviceID4 = "TEST_DEVICE_ID_4";
		const string TestDeviceID5 = "TEST_DEVICE_ID_5";
		const string TestDeviceID6 = "TEST_DEVICE_ID_6";
		const string TestDeviceID7 = "TEST_DEVICE_ID_7";
		const string TestDeviceID8 = "TEST_DEVICE_ID_8";
		/// <summary>
		/// The static constructor fills this list before the first use of any static member of
		/// Constants. Reading a const such as FlurryID does not trigger it, because consts are
		/// inlined. The public setter lets other code replace the whole list.
		/// </summary>
		public static List<string> TestDevices { get; set; }


		/// <summary>
		/// Builds the list from the eight private test device constants above, in declaration
		/// order.
		/// </summary>
		static Constants()
		{
			//Real device id's for test ads go here
			TestDevices = new List<string>
			{
				TestDeviceID,
				TestDeviceID2,
				TestDeviceID3,
				TestDeviceID4,
				TestDeviceID5,
				TestDeviceID6,
				TestDeviceID7,
				TestDeviceID8
			};

		}
		#endregion


		#region Constant Strings
		public const string SUPPORT_EMAIL = "support@mail.example";
		public const int COPYRIGHT_YEAR_START = 2015; 
		public const string PUBLISHER = "WeldeNo.com";
		#endregion

		#region Advertising With Google Admob and Flurry Analytics
		public const string AdMobID = "ADMOB_BANNER_UNIT_ID";
		public const string AdMobInter = "ADMOB_INTERSTITIAL_UNIT_ID";	
		public const string FlurryID = "FLURRY_API_KEY";




		#endregion

		#region LicenseKey
		public const string PUBLIC_KEY = "GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
		#endregion



	}
}
