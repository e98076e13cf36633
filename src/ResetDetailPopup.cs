/*
 * Confirmation popup for a prestige reset that lists detail lines as pooled notes. It skips the
 * base popup animation by showing and hiding directly. Its confirm button triggers the prestige
 * and then hides the artifact view set through setArtifactView.
 */
using ralderix;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace IdleDefense
{
    public class ResetDetailPopup : BasePanel
    {
        public class AdventureInfoLine{
            public string description;
            public string note;
            public Sprite icon;
        }

        [SerializeField] Text mTxtTitle;

        [SerializeField] AdventureInfoNote mNotePrefab;

        [SerializeField] Transform mNotesGrid;

        [SerializeField] Button mBtnConfirm;

        [SerializeField] Button mBtnClose2;

        ArtifactView mArtifactView;

        List<AdventureInfoNote> mNotes = new List<AdventureInfoNote> ();

        void Start ()
        {
            mTxtTitle.text = Lang.get(164).ToUpper();

            mBtnClose2.onClick.AddListener (hidePanel);
        }

        public override void initialize ()
        {
            base.initialize ();

            // The serialized note prefab becomes the pool's first entry, which show later passes
            // to obtain as the template for new notes.
            mNotes.Add (mNotePrefab);

            mNotes.free ();

            mBtnConfirm.onClick.AddListener (btnConfirm_Pressed);
        }

        public void setArtifactView (ArtifactView pArtifactView)
        {
            mArtifactView = pArtifactView;
        }

        public void show (List<AdventureInfoLine> lines)
        {
            showPanel ();

            mNotes.free ();

            for (int i = 0; i < lines.Count; ++i) {
                AdventureInfoNote note = mNotes.obtain (mNotes [0].gameObject, mNotesGrid);

                note.setInfo (i, lines [i]);

                note.SetActive (true).transform.Reset ();
            }
        }

        /// <summary>
        /// Bypasses the base animation and the mProcess guard, deactivating the popup at once
        /// through onDidHide.
        /// </summary>
        public override void hidePanel ()
        {
            onDidHide ();
        }

        protected override void showPanel ()
        {
            onDidShow ();
        }

        void btnConfirm_Pressed ()
        {
            GameManager.instance.prestige ();

            // Requires setArtifactView to have been called first, since mArtifactView is otherwise
            // null.
            mArtifactView.hideScene ();
        }

        internal Button getResetButton ()
        {
            return mBtnConfirm;
        }
    }
}
