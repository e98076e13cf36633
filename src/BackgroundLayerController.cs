/*
 * Scrolls one background layer at a parallax rate and reuses copies of its child sprites as tiles.
 * init records the starting layer and camera positions and builds four LayerTile groups: the first
 * from the existing children and three from clones. Each update then moves the layer against the
 * camera, works out how many tile widths it has drifted, lays the groups side by side from that
 * point and hides sprites outside the camera's horizontal range. init must run before update,
 * which reads the tile list that init creates.
 */
using System.Collections.Generic;
using DG.Tweening;
using ralderix;
using UnityEngine;
using UnityEngine.Events;

namespace IdleDefense
{
	public class BackgroundLayerController : MonoBehaviour
	{
		public float velocityX = 0;
		public float velocityY = 0;
		public  LAYER layer = LAYER.NORMAL;

		private List<LayerTile> mObjectList = null;
		private Vector3 mOriginPosition;
		private Vector3 mInitCameraCenter;
		private float mCameraDeviation = 0 ;

		public enum LAYER{
			NORMAL = 0,
			FORE_GROUND
		}

		[SerializeField]
		public float tileWidth = 19.2f;

		private void setPosition(int pTileIndex, float pStartX, int pStep, int pZindex){
			mObjectList [pTileIndex].setPosition (pStartX, pStep, tileWidth, pZindex);
		}

		public void init(Camera pFollowCamera)
		{
			Vector3 cameraPosition = pFollowCamera.transform.position;

			// Half the gap between a fixed width of 19.2 and the camera's width; for example, a
			// 16-unit-wide camera gives 1.6.
			this.mCameraDeviation = (19.2f - UIHelper.getCameraSize (pFollowCamera).x) * 0.5f;

			this.mOriginPosition = transform.position;
			mInitCameraCenter = cameraPosition;

			mObjectList = new List<LayerTile> ();

			// Read once before cloning: Instantiate appends clones after the existing children, so
			// each pass copies only the original first tileCount children.
			int tileCount = transform.childCount;
			for (int i = 0; i < 4; i++) {
				createTiles(tileCount, i);
			}
		}

		private void createTiles(int pCount, int pStep){
			LayerTile layerTile = new LayerTile ();
			for (int i = 0; i < pCount; i++) {
				Transform initTileSprite = transform.GetChild (i);
				Transform mCurrentSprite = null;
				// Pass 0 reuses the authored children; later passes clone them under this
				// transform at the same local position.
				if (pStep > 0) {
					GameObject instanceObject = GameObject.Instantiate (initTileSprite.gameObject, transform);
					Vector3 orginPosition = initTileSprite.localPosition;
					instanceObject.transform.localPosition = orginPosition;
					mCurrentSprite = instanceObject.transform;
				} else {
					mCurrentSprite = initTileSprite;
				}

				layerTile.collect (mCurrentSprite.GetComponent<SpriteRenderer> ());
			}
			mObjectList.Add(layerTile);
		}


		public void update(Vector2 pCameraCenter, float pMinCamX, float pMaxCamX)
		{
			float currentCamX = pCameraCenter.x;
			float currentCamY = pCameraCenter.y;

			// With velocityX 0 the layer follows the camera fully; with 1 it stays fixed in the
			// world. The vertical offset is applied with the opposite sign.
			float offSetX = mOriginPosition.x  + (currentCamX - mInitCameraCenter.x) * (1 - velocityX);
			transform.position = new Vector3 (offSetX ,
				mOriginPosition.y - (currentCamY - mInitCameraCenter.y) * (1 - velocityY),
				mOriginPosition.z);

			int mTileCount = mObjectList.Count;

			// Counts whole tile widths between the camera shift and the layer shift. Example:
			// origin x 0, velocityX 0.5, camera moved 40 from its start gives offSetX 20, and
			// |40-20|/19.2 floors to 1, so group 1 of 4 is placed first.
			int mMoveStep = MathUtils.floorToInt (MathUtils.abs(currentCamX - mInitCameraCenter.x - offSetX ) / tileWidth);
			int mCurrentTileIndex =  mMoveStep % mTileCount;

			int direction = (currentCamX >= mInitCameraCenter.x) ? 1 : -1;
			float actualMoveUnit = (mCameraDeviation * direction);

			//No parallax => camera must focus towerCenter
			//==> we must cover the area wih an extra tile size 
			if (velocityX == 0) {
				actualMoveUnit = -MathUtils.abs (actualMoveUnit);
			}

			// Starts one tile behind the drift point in the travel direction whenever
			// actualMoveUnit is nonzero; one step right with tileWidth 19.2 gives 19.2 - 19.2 = 0.
			float startX = ( mMoveStep * tileWidth * direction ) + (actualMoveUnit != 0 ? (-tileWidth * direction ) : 0);
			for (int i = 0; i < mTileCount; i++) {
				// Group (start+i) mod count sits i tile widths along the travel direction, with z
				// lowered by 0.001 per step. Culling then checks every group.
				setPosition ((mCurrentTileIndex + i) % mTileCount, startX, i * direction, i);
				mObjectList [i].cullingCheck (pMinCamX, pMaxCamX);
			}
		}
	}

	/// <summary>
	/// Sprite renderers forming one tile. Each renderer's local position at collection time is
	/// remembered, so repositioning offsets from it.
	/// </summary>
	internal class LayerTile{
		private List<SpriteRenderer> objectList;
		private List<Vector3> objectListPosition;
		public LayerTile(){
		}

		public void collect(SpriteRenderer pTransform){
			if (objectList == null) {
				objectList = new List<SpriteRenderer> ();
				objectListPosition = new List<Vector3> ();
			}
			objectList.Add (pTransform);
			objectListPosition.Add (pTransform.transform.localPosition);
		}

		public void setPosition(float pStartX, int pStep, float pTileWidth, int pZindex){
			int length = objectList.Count;
			for (int i = 0; i < length; i++) {
				SpriteRenderer item = objectList [i];
				Vector3 oldPos = item.transform.localPosition;
				// Adds the tile's x offset and z step to the remembered position; the added y
				// offset is always 0.
				item.transform.localPosition = new Vector3 (pStartX + pStep * pTileWidth, 0, (-pZindex * 0.001f)) + objectListPosition[i];
			}
		}

		public void cullingCheck(float pMin, float pMax){
			int length = objectList.Count;
			for (int i = 0; i < length; i++) {
				SpriteRenderer item = objectList [i];
				Vector3 itemCenter = item.transform.position;
				Vector2 itemSize = ralderix.UIHelper.getSpriteSize (item.sprite);
				// A sprite is visible unless its right edge is at or left of pMin, or its left
				// edge is at or right of pMax, measured from its world centre.
				bool toSee = !((itemCenter.x + itemSize.x * 0.5f <= pMin) 
					|| (itemCenter.x - itemSize.x * 0.5f >= pMax));

				ralderix.UIHelper.setVisible (item, toSee);
			}
		}
	}
}
