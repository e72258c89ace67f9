/*
 * Scales a textured GUI quad according to its type. Background makes it cover the camera view
 * while keeping sizeRef's aspect, and Scale sizes it from its texture relative to sizeRef. None
 * leaves the transform untouched.
 */
using System;
using UnityEngine;

namespace KGui 
{
	public class KUITexture : KGuiBase
	{
        public enum Type
        {
			None,
			Background,
			Scale
		}

		public KUITexture.Type type = KUITexture.Type.None;

		protected override void Start()
		{
			base.Start();
		}

		protected override void ScaleProcedure()
		{
			switch (this.type)
			{
			case KUITexture.Type.Background:
				this.BackGroundProcedure();
				break;
			case KUITexture.Type.Scale:
				this.ScaleOnSizeProcedure();
				break;
			}
		}

		/// <summary>
		/// Starts from the full view size at the quad's depth, then recomputes the axis whose
		/// screen-to-sizeRef ratio is smaller, so the quad covers the view and overflows on that
		/// axis. For example, a 2400×1080 screen with sizeRef 1280×720 gives 1.875 &gt; 1.5, so the
		/// height becomes width × 720/1280, taller than the view.
		/// </summary>
		private void BackGroundProcedure()
		{
			Vector2 screenSize = new Vector2(Screen.width, Screen.height);
			Vector3 viewMin = this.camMain.ViewportToWorldPoint(new Vector3(0f, 0f, base.transform.position.z));
			Vector3 viewMax = this.camMain.ViewportToWorldPoint(new Vector3(1f, 1f, base.transform.position.z));
			Vector3 localScale = base.transform.localScale;
			localScale.x = viewMax.x - viewMin.x;
			localScale.y = viewMax.y - viewMin.y;
			if (screenSize.x / this.sizeRef.x > screenSize.y / this.sizeRef.y)
			{
				localScale.y = localScale.x * this.sizeRef.y / this.sizeRef.x;
			}
			else
			{
				localScale.x = localScale.y * this.sizeRef.x / this.sizeRef.y;
			}
			if (base.transform.parent)
			{
				localScale.x /= base.transform.parent.lossyScale.x;
				localScale.y /= base.transform.parent.lossyScale.y;
			}
			base.transform.localScale = localScale;
		}

		/// <summary>
		/// The sizing matches KUIButton's, but this version reads the shared material and does not
		/// check the scale flag.
		/// </summary>
		private void ScaleOnSizeProcedure()
		{
			if (this.camMain == null)
			{
				return;
			}
			Material sharedMaterial = this.renderer.sharedMaterial;
			Vector3 size = new Vector3(sharedMaterial.mainTexture.width * sharedMaterial.mainTextureScale.x, sharedMaterial.mainTexture.height * sharedMaterial.mainTextureScale.y, base.transform.position.z);
			float aspect = size.x / size.y;
			Vector2 screenSize = new Vector2(Screen.width, Screen.height);
			Vector3 worldOrigin = this.camMain.ScreenToWorldPoint(new Vector3(0f, 0f, base.transform.position.z));
			Vector3 localScale = base.transform.localScale;
			if (Screen.orientation == ScreenOrientation.Portrait)
			{
				size.x = screenSize.x * size.x / this.sizeRef.x;
				size.y = size.x / aspect;
			}
			else
			{
				size.y = screenSize.y * size.y / this.sizeRef.y;
				size.x = size.y * aspect;
			}
			Vector3 worldCorner = this.camMain.ScreenToWorldPoint(size);
			localScale.x = worldCorner.x - worldOrigin.x;
			localScale.y = worldCorner.y - worldOrigin.y;
			if (base.transform.parent)
			{
				localScale.x /= base.transform.parent.lossyScale.x;
				localScale.y /= base.transform.parent.lossyScale.y;
			}
			base.transform.localScale = localScale;
		}
	}
}
