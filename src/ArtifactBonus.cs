/*
 * Describes one artifact bonus type. On top of the BonusData values set by init, it keeps display
 * data: name text id, image id, visibility and the primary flag. It resolves its icon and symbol
 * sprites lazily.
 */
using UnityEngine;

namespace IdleDefense
{
    public class ArtifactBonus : BonusData
    {
        /// <summary>
        /// -1 means not yet resolved; after the first lookup, the index into
        /// SpritesCollection.instance.artifactIcons is cached here. mSymbolIndex works the same
        /// way.
        /// </summary>
        int mIconIndex = -1;
        int mSymbolIndex = -1;
        string mInfo;
        bool mPrimary; //increase from same rune has same form
        int mImageId;
        int mNameTextId;
        bool mVisible; // false - these bonus not activate when cost > 0, but last rune calculated in normal way

        public ArtifactBonus()
        {
        }

        internal string getInfo()
        {
            // An empty string is also reported as null, so callers need only one check.
            return !string.IsNullOrEmpty(mInfo) ? mInfo : null;
        }

        internal Sprite getIcon()
        {
            // The first call looks the sprite up by image id and stores its index; later calls
            // read straight from the sprite collection.
            if (mIconIndex == -1)
            {
                Sprite icon = Utils.getArtifactIcon(mImageId);
                mIconIndex = Utils.getArtifactIconIndex(icon);
                return icon;
            }
            else
            {
                return SpritesCollection.instance.artifactIcons[mIconIndex];
            }
        }

        internal Sprite getSymbol()
        {
            if (mSymbolIndex == -1)
            {
                // Passing true selects the symbol variant of the same image id.
                Sprite icon = Utils.getArtifactIcon(mImageId, true);
                mSymbolIndex = Utils.getArtifactIconIndex(icon);
                return icon;
            }
            else
            {
                return SpritesCollection.instance.artifactIcons[mSymbolIndex];
            }
        }

        public bool isPrimary()
        {
            return mPrimary;
        }

        public int getImageId()
        {
            return mImageId;
        }

        public string getName()
        {
            return Lang.get(mNameTextId);
        }

        public bool isVisible()
        {
            return mVisible;
        }

        public static ArtifactBonus create(int pId, int pImageID, int pStart, float pStep, int pValuePerStep, int pMaximum, bool pPrimary, int pTextID, int pNameTextID, bool pVisible)
        {
            ArtifactBonus pInstance = new ArtifactBonus();
            // The shared bonus fields go through init first; the artifact-only fields are set
            // afterwards.
            pInstance.init(pId, pStart, pStep, pValuePerStep, pMaximum, pTextID);
            pInstance.mPrimary = pPrimary;
            pInstance.mImageId = pImageID;
            pInstance.mNameTextId = pNameTextID;
            pInstance.mVisible = pVisible;
            return pInstance;
        }
    }
}
