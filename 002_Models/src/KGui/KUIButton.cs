/*
 * A clickable GUI quad driven by KUIButtonManager's touch raycasts. MouseDown, MouseUp, MouseHold
 * and MouseCancel move it between statuses and forward events to a single listener delegate.
 * Setting currentStatus switches between the up and down material of the selected
 * SituationMaterial entry. For Disabled or Hidden it also greys the button and disables its
 * colliders, and the setter takes effect only while the button is visible. Subclasses override
 * currentStatus to adjust the request or the display around the base setter.
 */
using System;
using UnityEngine;

namespace KGui 
{
	public class KUIButton : KGuiBase
	{
        public enum Status
		{
			Normal = 0,
			Highlighted = 1,
			/// <summary>
			/// Pressed has the same value 1 as Highlighted, so the two compare equal, and every
			/// check or case on Highlighted also matches Pressed.
			/// </summary>
			Pressed = 1,
			Disabled = 2,
			Hidden = 3
		}

        public enum Event 
        {
            Pressed,
            Released,
            Stay,
			Cancel
        }

        [Serializable]
		public class SituationMaterial
		{
			public Material up;
			public Material down;
		}

        /// <summary>
        /// Each button has one listener, and KUIButtonManager.AddButton sets it only when none is
        /// set yet.
        /// </summary>
        public delegate void Listener(KUIButton sender, KUIButton.Event status);

        private KUIButton.SituationMaterial _currentSituationMaterial;
		public KUIButton.SituationMaterial[] situationMaterials;
        private KUIButton.Status _currentStatus = Status.Normal;
        private KUIButton.Listener del = null;

		/// <summary>
		/// When no entry has been chosen, the getter picks the first one, so situationMaterials
		/// must hold at least one element or the getter throws.
		/// </summary>
		private KUIButton.SituationMaterial currentSituationMaterial
		{
			get
			{
				if (this._currentSituationMaterial == null)
				{
					this._currentSituationMaterial = this.situationMaterials[0];
				}
				return this._currentSituationMaterial;
			}
			set
			{
				this._currentSituationMaterial = value;
			}
		}

		public int currentSituation
		{
			get
			{
				return Array.IndexOf<KUIButton.SituationMaterial>(this.situationMaterials, this.currentSituationMaterial);
			}
			// Out-of-range indexes are clamped: 5 with three entries selects index 2, and -1
			// selects 0. Reassigning the current status then puts the new entry's up or down
			// material on the renderer, and the button is rescaled to that texture.
			set
			{
				this.currentSituationMaterial = this.situationMaterials[Mathf.Clamp(value, 0, this.situationMaterials.Length - 1)];
				this.currentStatus = this.currentStatus;
				this.ScaleOnSizeProcedure();
			}
		}

        public override bool isVisible
        {
            // The order matters because the currentStatus setter does nothing while the button is
            // invisible. When hiding, the first assignment applies Hidden while the button is
            // still visible, and the second is ignored. When showing, the first is ignored and the
            // second applies Normal after base.isVisible has turned visibility on.
            set
            {
                if (value == true)
                {
                    this.currentStatus = Status.Normal;
                }
                else
                {
                    this.currentStatus = Status.Hidden;
                }

                base.isVisible = value;

                if (value == true)
                {
                    this.currentStatus = Status.Normal;
                }
                else
                {
                    this.currentStatus = Status.Hidden;
                }
            }
        }

        public virtual KUIButton.Status currentStatus
        {
            get
            {
                return this._currentStatus;
            }
            set
            {
                if (this.isVisible)
                {
                    this._currentStatus = value;
                    if (this.renderer.material != null && this.currentSituationMaterial != null)
                    {
                        if (this._currentStatus == KUIButton.Status.Highlighted)
                        {
                            this.renderer.material = this.currentSituationMaterial.down;
                        }
                        else
                        {
                            this.renderer.material = this.currentSituationMaterial.up;
                        }

                        // Disabling the colliders, including those on inactive children, keeps the
                        // manager's raycasts from hitting the button; any other status turns them
                        // back on.
                        if (this._currentStatus == KUIButton.Status.Disabled || this._currentStatus == KUIButton.Status.Hidden)
                        {
                            this.renderer.material.color = Color.gray;
                            Collider[] colliders = GetComponentsInChildren<Collider>(true);
                            Array.ForEach(colliders, r => { r.enabled = false; });
                        }
                        else
                        {
                            this.renderer.material.color = Color.white;
                            Collider[] colliders = GetComponentsInChildren<Collider>(true);
                            Array.ForEach(colliders, r => { r.enabled = true; });
                        }
                    }
                }
            }
        }

        public void setDelegate(KUIButton.Listener d)
        {
            this.del = d;
        }

        public KUIButton.Listener getDelegate()
        {
            return del;
        }

        /// <summary>
        /// Adds a BoxCollider when none exists, because input reaches the button only through
        /// physics raycasts.
        /// </summary>
        protected override void Start()
		{
			base.Start();
            if (GetComponent<Collider>() == null)
            {
                this.gameObject.AddComponent<BoxCollider>();
            }
		}
		
		private void OnDestroy()
		{
			KUIButtonManager.RemoveButton(this);
		}
		
		protected override void ScaleProcedure()
		{
			this.ScaleOnSizeProcedure();
		}

		/// <summary>
		/// Does nothing without camMain or when scale is off. In portrait, the width follows screen
		/// width relative to sizeRef and the height keeps the texture aspect; otherwise the height
		/// follows screen height. For example, a 128×64 texture on a 640 px wide screen with
		/// sizeRef.x 320 gives 256×128 pixels, turned into world units by subtracting the world
		/// point of the screen origin at the same depth. Dividing by the parent's lossy scale keeps
		/// that world size under a scaled parent.
		/// </summary>
		private void ScaleOnSizeProcedure()
		{
			if (this.camMain == null || !this.scale)
			{
				return;
			}
			Material material = this.renderer.material;
			Vector3 size = new Vector3(material.mainTexture.width * material.mainTextureScale.x, material.mainTexture.height * material.mainTextureScale.y, base.transform.position.z);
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

        public void MouseDown()
		{
            this.currentStatus = Status.Highlighted;
            if (this.del != null)
            {
                del(this, Event.Pressed);
            }
		}

        /// <summary>
        /// SolroLor.ButtonRelease runs before the listener, and only when a listener is set.
        /// </summary>
        public void MouseUp()
		{
            this.currentStatus = Status.Normal;
			if (this.del != null)
			{
                SolroLor.ButtonRelease(this);

                del(this, Event.Released);
			}
		}

        /// <summary>
        /// A hold on a Normal button acts as a fresh press and sends Pressed, while on a
        /// highlighted button it sends Stay. Disabled and Hidden buttons ignore it.
        /// </summary>
        public void MouseHold() 
        {
            switch(this.currentStatus)
            {
                case Status.Normal:
                    this.currentStatus = Status.Highlighted;
                    if (this.del != null)
                    {
                        del(this, Event.Pressed);
                    }
                    break;

                case Status.Highlighted:
                    if (this.del != null)
                    {
                        del(this, Event.Stay);
                    }
                    break;
            }
        }

        /// <summary>
        /// Only a highlighted button is reset and notified, so cancelling a button that is not
        /// highlighted sends nothing.
        /// </summary>
        public void MouseCancel() 
        {
            switch (this.currentStatus)
            {
                case Status.Highlighted:
                    this.currentStatus = Status.Normal;
                    if (this.del != null)
                    {
                        del(this, Event.Cancel);
                    }
                    break;
            }
        }
	}
}
