/*
 * Move-limit lose condition that replaces MaxMoves with the loaded level's "Moves" tweak, keeping
 * the current value as the default.
 */
using Pelmelio.Core.Data.Condition;

public class TC_MoveLoseCondition : MoveLoseCondition
{

    public TC_MoveLoseCondition(){

      

    }

    public override void InitComponent() {

        MaxMoves = (uint)TweaksSystem.Instance.GetLoadedLevelIntValue("Moves", (int)MaxMoves);

        base.InitComponent();
    }

}
