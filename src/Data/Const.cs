/*
 * Static settings and a color palette read across the game; every field is a public static rather
 * than const, so any code can read and overwrite them at runtime.
 */
using UnityEngine;

//
// 데이터 컨테이너
//
namespace Data 
{
	public static class Const 
	{
		public static int levelWidth = 5;
        public static int levelHeight = 6;
		/// <summary>
		/// Multiplying width by height gives 5 × 6 = 30; the page count is a separate setting.
		/// </summary>
		public static int levelPageCount = 5;

		public static string iapAllPackages = "all_packages";

		public static int MAX_STAR_COUNT = 3;

		/// <summary>
		/// Mutable state despite the class name: it starts false and any code can set it.
		/// </summary>
		public static bool isCurrentLevelPerfect = false;

		public static string iapMorePackage = "premium_packages";

        /// <summary>
        /// Each channel is a 0–255 value divided by 255 because UnityEngine.Color takes components
        /// in the 0–1 range, and this three-argument constructor leaves alpha at 1; the array holds
        /// 21 entries.
        /// </summary>
        public static Color[] FlowColors = new Color[] {
            // flat colors
            new Color(49f/255f, 209f/255f, 176f/255f),
            new Color(241f/255f, 195f/255f, 16f/255f),
            new Color(52f/255f, 151f/255f, 219f/255f),
            new Color(237f/255f, 77f/255f, 96f/255f),
            new Color(190f/255f, 111f/255f, 207f/255f),
            new Color(106f/255f, 76f/255f, 217f/255f),
            new Color(58f/255f, 84f/255f, 109f/255f),
            new Color(213f/255f, 213f/255f, 213f/255f),
            new Color(41f/255f, 184f/255f, 102f/255f),
            new Color(233f/255f, 121f/255f, 21f/255f),
            new Color(53f/255f, 89f/255f, 174f/255f),
            new Color(192f/255f, 57f/255f, 43f/255f),
            new Color(141f/255f, 68f/255f, 173f/255f),
            new Color(88f/255f, 88f/255f, 88f/255f),
            new Color(41f/255f, 167f/255f, 147f/255f),
            new Color(243f/255f, 156f/255f, 17f/255f),
            new Color(44f/255f, 62f/255f, 80f/255f),
            new Color(15f/255f, 158f/255f, 80f/255f),
            new Color(62f/255f, 54f/255f, 163f/255f),
            new Color(239f/255f, 93f/255f, 74f/255f),
            new Color(152f/255f, 73f/255f, 20f/255f)
        };

    }
}
