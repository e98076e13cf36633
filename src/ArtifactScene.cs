/*
 * Hosts the artifact screen inside a big popup: createContentView adds gem and rune counters to
 * the header, builds the ArtifactView under the content hub and hands it this scene, and the
 * remaining methods pass that view's buttons, cards and panels on to callers.
 */
using UnityEngine;

namespace IdleDefense
{
    public class ArtifactScene : BigPopUpScene
    {
        public ArtifactView artifactView;
        protected override Transform createContentView(Transform pContentHub, PopUpHeader pPopUpHeader)
        {
            pPopUpHeader.addGemHub();
            pPopUpHeader.addRuneHub();

            // The serialized prefab reference is replaced by the live instance, so every later
            // call in this class works on the copy.
            artifactView = ralderix.UIHelper.instantiate(artifactView, pContentHub);
            artifactView.create(this);
            return artifactView.transform;
        }

        public void refresh()
        {
            this.artifactView.refresh();
        }

        public UnityEngine.UI.Button getPrestigeButton()
        {
            return this.artifactView.buttonReset;
        }

        public Transform getResetDetailPanel()
        {
            return this.artifactView.getResetDetailPanel().transform;
        }

        public UnityEngine.UI.Button getResetButton()
        {
            return this.artifactView.getResetDetailPanel().getResetButton();
        }

        internal ArtifactCard getFirstArtifactCard()
        {
            return artifactView.getFistArtifactCard();
        }

        internal ArtifactInfoBoard getArtifactInfoBoard()
        {
            return artifactView.artifactInfoBoard;
        }
    }
}
