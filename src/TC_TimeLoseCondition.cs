/*
 * Time-limit lose condition that adds nothing to its base.
 */
using Pelmelio.Core.Data.Condition;

public class TC_TimeLoseCondition : TimeLoseCondition
{

    public TC_TimeLoseCondition()
    {



    }

}
