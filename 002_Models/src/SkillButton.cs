/*
 * A skill button whose materials come from its index and which stays disabled while its timer
 * shows a percent above zero.
 */
using KGui;
using UnityEngine;

public class SkillButton : KUIButton
{
    private int _skillIndex = 0;
    public TimerVertices timer;

    public int skillIndex
    {
        get
        {
            return _skillIndex;
        }
        set
        {
            _skillIndex = value;
            KUIButton.SituationMaterial ssm = new KUIButton.SituationMaterial();
            // For example, index 2 loads Materials/Skills/btn_Skill2_up and btn_Skill2_down.
            ssm.up = ResourcesManager.Load<Material>(string.Format("Materials/Skills/btn_Skill{0}_{1}", value, "up"));
            ssm.down = ResourcesManager.Load<Material>(string.Format("Materials/Skills/btn_Skill{0}_{1}", value, "down"));
            this.situationMaterials = new KUIButton.SituationMaterial[] { ssm };
        }
    }

    public override KUIButton.Status currentStatus
    {
        set
        {
            // Only Normal is turned into Disabled; Highlighted, Disabled and Hidden pass through
            // unchanged.
            if (this.timer.percent > 0 && value == Status.Normal)
            {
                value = Status.Disabled;
            }

            base.currentStatus = value;
        }
    }

    private void Awake()
    {
        timer.percent = 0;
    }
}
