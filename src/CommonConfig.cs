/*
 * Shared string constants: outline, rarity bar and currency text colours, written as eight hex
 * digits each for ralderix.Utils.hexToColor, plus chest display names.
 */
namespace IdleDefense
{
	public class CommonConfig
	{
		/// <summary>
		/// ButtonExtensions reads these outline colours and uses the grey one for every disabled
		/// button.
		/// </summary>
		public const string COLOR_OUT_LINE_GREEN = "10581DFF";
		public const string COLOR_OUT_LINE_PURPLE = "6A1370FF";
		public const string COLOR_OUT_LINE_GREY = "363636FF";
		public const string COLOR_OUT_LINE_PINK = "6F152AFF";
		public const string COLOR_OUT_LINE_BLUE = "1A3D69FF";
		public const string COLOR_OUT_LINE_BROWN = "3F1800FF";

		public const string NAME_CHEST_WOODEN = "Wooden";
		public const string NAME_CHEST_SILVER = "Silver";
		public const string NAME_CHEST_GOLDEN = "Golden";
		public const string NAME_CHEST_ITEM = "Item";

		public const string COLOR_BAR_RARITY_NORMAL = "57D2FFFF";
		public const string COLOR_BAR_RARITY_RARE = "E84FFFFF";
		public const string COLOR_BAR_RARITY_EPIC = "F6C547FF";
		public const string COLOR_TEXT_GOLD = "FFB800FF";
		public const string COLOR_TEXT_GEM = "E880FFFF";
		public const string COLOR_TEXT_RUNE = "67E8FBFF";
		public const string COLOR_TEXT_CRYSTAL = "33FF00FF";
	}
}
