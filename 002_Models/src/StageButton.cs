/*
 * A stage-select button that loads its materials from the stage number and shows a lock overlay.
 * While the button is locked, every status request it applies becomes Disabled.
 */
using KGui;
using UnityEngine;

public class StageButton : KUIButton
{
    private int _stage = 0;
    [SerializeField] private Transform tranLock;
    private bool _isLock = false;
    
    public int stage
    {
        get
        {
            return _stage;
        }
        set
        {
            _stage = value;
            // Stage 0 uses the soon materials, such as btn_stage_soon_up, while stage 3 gives
            // btn_stage_3_up.
            Material up = ResourcesManager.Load<Material>(string.Format("Materials/Stage/btn_stage_{0}_{1}", (stage==0) ? "soon" : stage.ToString(), "up"));
            Material down = ResourcesManager.Load<Material>(string.Format("Materials/Stage/btn_stage_{0}_{1}", (stage == 0) ? "soon" : stage.ToString(), "down"));

            KUIButton.SituationMaterial ssm = new KUIButton.SituationMaterial();
            ssm.up = up;
            ssm.down = down;
            this.situationMaterials = new KUIButton.SituationMaterial[] { ssm };


            // Resets the alignment fields from KGuiBase to centred local placement with no offset.
            this.offsetY = 0;
            this.horizontalAlign = AlignHorizontal.Center;
            this.offsetX = 0;
            this.area = Area.Local;

            transform.renderer.material = up;
        }
    }

    public bool isLock
    {
        get
        {
            return _isLock;
        }
        set
        {
            _isLock = value;
            if (tranLock.renderer != null)
            {
                tranLock.renderer.enabled = this.isLock;
            }

            // Unlocking requests Normal, which takes effect only while the button is visible.
            if (isLock)
            {
                this.currentStatus = Status.Disabled;
            }
            else
            {
                currentStatus = Status.Normal;
            }
        }
    }

    public override KUIButton.Status currentStatus
    {
        set
        {
            // While the button is invisible nothing changes, not even the lock overlay. Otherwise
            // the lock forces Disabled, and the overlay is re-synced after the base setter runs.
            if (isVisible)
            {
                if (isLock)
                {
                    value = Status.Disabled;
                }

                base.currentStatus = value;
                
                if (tranLock.renderer != null)
                {
                    tranLock.renderer.enabled = this.isLock;
                }
            }
        }
    }

    protected override void Start()
    {
        base.Start();
        tranLock.renderer.enabled = this.isLock;
    }
}
