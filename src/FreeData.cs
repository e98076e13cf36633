using ralderix;

namespace IdleDefense{
	/// <summary>
	/// Settings and counters saved through FreeSaver, each under its own string key. Renaming a key
	/// loses the stored value.
	/// </summary>
	public class FreeData{

		/// <summary>
		/// is music enabled
		/// </summary>
		public static bool enableMusic {

			get{
				// Music, sfx and notifications all default to on when nothing is saved.
				return FreeSaver.instance.loadBool ("enable_music", true);
			}

			set{
				FreeSaver.instance.save ("enable_music", value);
			}

		}

		/// <summary>
		/// is sfx enabled
		/// </summary>
		public static bool enableSFX{

			get{
				return FreeSaver.instance.loadBool ("enable_sfx", true);
			}

			set{
				FreeSaver.instance.save ("enable_sfx", value);
			}

		}

		/// <summary>
		/// is notification enabled
		/// </summary>
		public static bool enableNotification{

			get{
				return FreeSaver.instance.loadBool ("enable_notification", true);
			}

			set{
				FreeSaver.instance.save ("enable_notification", value);
			}

		}

		/// <summary>
		/// language
		/// </summary>
		public static string language{

			get{
				// Falls back to "english" until a language is saved.
				return FreeSaver.instance.load("language", "english");
			}

			set{
				FreeSaver.instance.save ("language", value);
			}

		}
			
		/// <summary>
		/// backup info of last account played
		/// </summary>
		public static string lastBackUp{
			get { return FreeSaver.instance.load("lastBackUp", string.Empty); }
			set{ FreeSaver.instance.save("lastBackUp", value); }
		}

		/// <summary>
		/// get or set last play service logged in
		/// only save player id so no worry about account information
		/// </summary>
		public static string lastPlayServiceUserId {
			get{ return FreeSaver.instance.load("playServiceUserId", string.Empty); }
			set{ FreeSaver.instance.save("playServiceUserId", value); }
		}

		/// <summary>
		/// Last time player view an ad to get buff
		/// </summary>
		public static string lastTimeAddViewAd{
			get{ return FreeSaver.instance.load("lastTimeAddViewAd", string.Empty); }
			set{ FreeSaver.instance.save("lastTimeAddViewAd", value); }
		}

		/// <summary>
		/// play service email, for custome service
		/// </summary>
		public static string playServiceEmail{
			get{ return FreeSaver.instance.load("playServiceEmail", string.Empty); }
			set{ FreeSaver.instance.save("playServiceEmail", value); }
		}

		/// <summary>
		/// get or set the number of remainning view ad
		/// </summary>
		public static int remainingViewAd{
			// -1 means no value has been saved yet, which is different from zero views left.
			get{ return FreeSaver.instance.loadInt("remainingViewAd", -1); }
			set{ FreeSaver.instance.save("remainingViewAd", value); }
		}

		/// <summary>
		/// Player ID get from the server
		/// </summary>
		public static int playerId{
			// -1 until the server assigns an id.
			get{ return FreeSaver.instance.loadInt("playerId", -1); }
			set{ FreeSaver.instance.save("playerId", value); }
		}

		/// <summary>
		/// Download Data Count
		/// </summary>
		public static int downloadDataCount{
			// Both transfer counters start at 0.
			get{ return FreeSaver.instance.loadInt("download_data_count", 0); }
			set{ FreeSaver.instance.save("download_data_count", value); }
		}

		/// <summary>
		/// Upload Data Count
		/// </summary>
		public static int uploadDataCount{
			get{ return FreeSaver.instance.loadInt("upload_data_count", 0); }
			set{ FreeSaver.instance.save("upload_data_count", value); }
		}

		/// <summary>
		/// Test User ID: the id of the account for testing purpose.
		/// </summary>
		public static string testUserId{
			get{ return FreeSaver.instance.load("testUserId", string.Empty); }
			set{ FreeSaver.instance.save("testUserId", value); }
		}
	}
}
