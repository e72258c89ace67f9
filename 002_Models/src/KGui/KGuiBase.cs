using System.Collections.Generic;
using UnityEngine;

namespace KGui 
{
	/// <summary>
	/// Base of the KGui elements: InitUnder hands them the GUI camera, sizes them (ScaleProcedure)
	/// and places them in their area, the camera's view or, for Local, the parent's rectangle,
	/// aligned to its edges or centre and moved by offsets that are fractions of the area
	/// (+offsetY moves down). isVisible shows and hides the renderers under the element.
	/// </summary>
	public abstract class KGuiBase : MonoBehaviour
	{
		public enum AlignVertical
		{
			Top,
			Center,
			Bottom,
			None
		}

		public enum AlignHorizontal
		{
			Left,
			Center,
			Right,
			None
		}

		public enum Area
		{
			Camera,
			Local
		}

		public KGuiBase.AlignVertical verticalAlign = KGuiBase.AlignVertical.None;
		public KGuiBase.AlignHorizontal horizontalAlign = KGuiBase.AlignHorizontal.None;
		public KGuiBase.Area area = KGuiBase.Area.Camera;
		public float offsetX = 0f;
		public float offsetY = 0f;
		public bool scale = false;
		public Vector2 sizeRef = new Vector2(1280f, 720f);

		protected Camera camMain;

		private bool laidOut = false;
		private bool _isVisible = true;

		public virtual bool isVisible
		{
			get
			{
				return this._isVisible;
			}
			set
			{
				this._isVisible = value;
				Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
				foreach (Renderer r in renderers)
				{
					r.enabled = value;
				}
			}
		}

		/// <summary>
		/// Lays out every element under tran, inactive ones included, parents before children; the
		/// whole scene when tran is null.
		/// </summary>
		public static void InitUnder(Camera cam, Transform tran = null)
		{
			List<KGuiBase> elements = new List<KGuiBase>();
			if (tran != null)
			{
				elements.AddRange(tran.GetComponentsInChildren<KGuiBase>(true));
			}
			else
			{
				List<Transform> roots = new List<Transform>();
				Transform[] transforms = Object.FindObjectsOfType(typeof(Transform)) as Transform[];
				foreach (Transform t in transforms)
				{
					if (!roots.Contains(t.root))
					{
						roots.Add(t.root);
						elements.AddRange(t.root.GetComponentsInChildren<KGuiBase>(true));
					}
				}
			}

			foreach (KGuiBase element in elements)
			{
				element.camMain = cam;
				element.Layout();
			}
		}

		protected virtual void Start()
		{
			// Elements handed a camera whose layout was skipped (zero-sized area) try again here.
			if (this.camMain != null && !this.laidOut)
			{
				this.Layout();
			}
		}

		protected abstract void ScaleProcedure();

		private void Layout()
		{
			if (this.camMain == null)
			{
				return;
			}
			Transform parent = base.transform.parent;
			// Under a parent scaled to zero neither a size nor a place can be worked out.
			if (parent != null && (Mathf.Approximately(parent.lossyScale.x, 0f) || Mathf.Approximately(parent.lossyScale.y, 0f)))
			{
				return;
			}
			this.ScaleProcedure();

			Vector2 areaCenter;
			Vector2 areaSize;
			if (this.area == KGuiBase.Area.Local && parent != null)
			{
				areaCenter = new Vector2(parent.position.x, parent.position.y);
				areaSize = new Vector2(Mathf.Abs(parent.lossyScale.x), Mathf.Abs(parent.lossyScale.y));
			}
			else
			{
				float depth = base.transform.position.z - this.camMain.transform.position.z;
				Vector3 min = this.camMain.ViewportToWorldPoint(new Vector3(0f, 0f, depth));
				Vector3 max = this.camMain.ViewportToWorldPoint(new Vector3(1f, 1f, depth));
				areaCenter = new Vector2((min.x + max.x) / 2f, (min.y + max.y) / 2f);
				areaSize = new Vector2(Mathf.Abs(max.x - min.x), Mathf.Abs(max.y - min.y));
			}
			if (Mathf.Approximately(areaSize.x, 0f) || Mathf.Approximately(areaSize.y, 0f))
			{
				return;
			}

			Vector3 position = base.transform.position;
			Vector2 size = new Vector2(Mathf.Abs(base.transform.lossyScale.x), Mathf.Abs(base.transform.lossyScale.y));
			switch (this.verticalAlign)
			{
			case KGuiBase.AlignVertical.Top:
				position.y = areaCenter.y + (areaSize.y - size.y) / 2f;
				break;
			case KGuiBase.AlignVertical.Center:
				position.y = areaCenter.y;
				break;
			case KGuiBase.AlignVertical.Bottom:
				position.y = areaCenter.y - (areaSize.y - size.y) / 2f;
				break;
			}
			switch (this.horizontalAlign)
			{
			case KGuiBase.AlignHorizontal.Left:
				position.x = areaCenter.x - (areaSize.x - size.x) / 2f;
				break;
			case KGuiBase.AlignHorizontal.Center:
				position.x = areaCenter.x;
				break;
			case KGuiBase.AlignHorizontal.Right:
				position.x = areaCenter.x + (areaSize.x - size.x) / 2f;
				break;
			}
			position.x += this.offsetX * areaSize.x;
			position.y -= this.offsetY * areaSize.y;
			base.transform.position = position;
			this.laidOut = true;
		}
	}
}
