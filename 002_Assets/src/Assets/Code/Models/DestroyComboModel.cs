/*
 * Shortens the combo window as the count grows: 0.2 seconds at the third addition, 0.1 from the
 * fourth on, and the base ComboStopTime otherwise.
 */
using Stateless;

namespace Assets.Code.Models
{
    class DestroyComboModel : ComboModel
    {

        protected override void OnInComboEntry(StateMachine<ComboState, ComboTrigger>.Transition transition)
        {
            if (ComboCount >= 4)
            {
                _dueTime = 0.1f;
            }
            else if(ComboCount >= 3)
            {
                _dueTime = 0.2f;
            }
            else
            {
                _dueTime = ComboStopTime;
            }
        }

    }
}
