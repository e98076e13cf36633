/*
 * Fills a grid of stat lines with the allies' artifact bonuses each time the panel is enabled. For
 * each bonus it looks up a localized label by id, formats the summed value from the allies'
 * BuffData into that label, and passes text, icon, row index and max flag to a StatisticLine.
 * Pairs of entries share one row index, which StatisticLine turns into alternating background
 * shades. After the loop, mEmptyLine is moved to the end and toggled by the parity of the row
 * count.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
	public class AttributesStaticPanel : BasePanel
	{
		[SerializeField] Transform mGrid;
		[SerializeField] List<StatisticLine> mInfoLines;
		[SerializeField] GameObject mEmptyLine;
		[SerializeField] Button mBtnClose2;


		void Start()
		{
            mBtnClose2.onClick.AddListener(this.hidePanel);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			mInfoLines.free();

            BuffData buffArtifactList = GameData.getInstance().getArtifactGroup().getAlliesArtifactBonus();
			List<int> buffIds = buffArtifactList.getAttIdList();
			List<float> buffValues = buffArtifactList.getAttValueList();
            ArtifactGroup artiGroup = GameData.getInstance().getArtifactGroup();
            List<ArtifactBonus> attributes = artiGroup.getBonusInfoList();
			int mIndex = 0;
			for (int i = 0; i < attributes.Count; i++) {
				
				float value = 0f;
				string mName = string.Empty;
				// Ids with no case here (for example 11, 12 or 15 to 23) leave mName empty, and
				// formatting an empty format string gives an empty label.
				switch (attributes[i].getId()) {
					case 0:
						mName = Lang.get(150);
						break;
					case 1:
						mName = Lang.get(151);
						break;
					case 2:
						mName = Lang.get(152);
						break;
					case 3:
						mName = Lang.get(153);
						break;
					case 4:
						mName = Lang.get(154);
						break;
					case 5:
						mName = Lang.get(155);
						break;
					case 6:
						mName = Lang.get(156);
						break;
					case 7:
						mName = Lang.get(157);
						break;
					case 8:
						mName = Lang.get(158);
						break;
					case 9:
						mName = Lang.get(159);
						break;
				case 10:
                        mName = Lang.get(160);
						break;
                    case 13:
                        mName = Lang.get(161);
                        break;
                    case 14:
                        mName = Lang.get(162);
                        break;

				case 24:
					mName = Lang.get(366);
					break;

                case 25:
                    mName = Lang.get(367);
                    break;
                case 26:
                    mName = Lang.get(368);
                    break;
				case 27:
                        mName = Lang.get(369);
					break;
                case 28:
                        mName = Lang.get(370);
					break;
				}
				// The row index grows only on even i, so i = 0 and 1 get 1, i = 2 and 3 get 2, and
				// so on; two consecutive bonuses share one row and its shade.
				if (i % 2 == 0) {
					mIndex++;
				}
				// The localized name is the format string, so the value appears wherever it holds
				// a {0} placeholder; the "#" format rounds to a whole number and yields an empty
				// string for zero.
				value = buffArtifactList.getAttribute(attributes[i].getId());
				bool isMax = attributes[i].isLimitReached();
				
				// Uses the first entry of mInfoLines as the template, so that list must still hold
				// at least one line at this point.
				StatisticLine newLine = mInfoLines.obtain(mInfoLines[0].gameObject, mGrid);
                newLine.setShow(string.Format(mName, LogicGeneral.formatUnit(value.ToString("#"), 3)), attributes[i].getSymbol(), mIndex, isMax);
				newLine.SetActive(true);
			}

			mEmptyLine.transform.SetAsLastSibling();
			// After the loop mIndex equals ceil(count / 2): 4 bonuses give 2 rows and show the
			// empty line, 5 give 3 rows and hide it, and with no bonuses it is shown.
			mEmptyLine.SetActive(mIndex % 2 == 0);
		}
	}
}
