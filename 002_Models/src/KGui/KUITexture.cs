using System;
using UnityEngine;

namespace KGui 
{
	/// <summary>
	/// Image scaled to the screen: Background fills the view, Scale sizes it from the texture
	/// relative to sizeRef, and None leaves it alone.
	/// </summary>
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

		private void BackGroundProcedure()
		{
			Vector2 a = new Vector2((float)Screen.width, (float)Screen.height);
			Vector3 vector = this.camMain.ViewportToWorldPoint(new Vector3(0f, 0f, base.transform.position.z));
			Vector3 vector2 = this.camMain.ViewportToWorldPoint(new Vector3(1f, 1f, base.transform.position.z));
			Vector3 localScale = base.transform.localScale;
			localScale.x = vector2.x - vector.x;
			localScale.y = vector2.y - vector.y;
			// The screen-wide span is kept on the axis where the screen is proportionally larger
			// than sizeRef, and the other axis follows sizeRef's aspect; a 2:1 screen against a
			// 4:3 sizeRef keeps the width.
			if (a.x / this.sizeRef.x > a.y / this.sizeRef.y)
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

		private void ScaleOnSizeProcedure()
		{
			if (this.camMain == null)
			{
				return;
			}
			// sharedMaterial is read here, so scaling does not create a material instance.
			Material sharedMaterial = this.renderer.sharedMaterial;
			Vector3 vector = new Vector3((float)sharedMaterial.mainTexture.width * sharedMaterial.mainTextureScale.x, (float)sharedMaterial.mainTexture.height * sharedMaterial.mainTextureScale.y, base.transform.position.z);
			float num = vector.x / vector.y;
			Vector2 a = new Vector2((float)Screen.width, (float)Screen.height);
			Vector3 vector2 = this.camMain.ScreenToWorldPoint(new Vector3(0f, 0f, base.transform.position.z));
			Vector3 localScale = base.transform.localScale;
			if (Screen.orientation == ScreenOrientation.Portrait)
			{
				vector.x = a.x * vector.x / this.sizeRef.x;
				vector.y = vector.x / num;
			}
			else
			{
				vector.y = a.y * vector.y / this.sizeRef.y;
				vector.x = vector.y * num;
			}
			Vector3 vector3 = this.camMain.ScreenToWorldPoint(vector);
			localScale.x = vector3.x - vector2.x;
			localScale.y = vector3.y - vector2.y;
			if (base.transform.parent)
			{
				localScale.x /= base.transform.parent.lossyScale.x;
				localScale.y /= base.transform.parent.lossyScale.y;
			}
			base.transform.localScale = localScale;
		}
	}
}
