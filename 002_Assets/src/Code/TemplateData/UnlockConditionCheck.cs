/*
 * Checks whether an unlock condition is met. None always passes, OwnItem passes value to the save
 * data's ProductData.IsOwned, and any other condition fails.
 */
using Code.Settings;

namespace Code.TemplateData
{
    public static class UnlockConditionCheck
    {
        public static bool CheckUnlock(UnlockConditionType condition, int value, PlayerSaveData saveData)
        {
            switch (condition)
            {
                case UnlockConditionType.None:
                    return true;
                case UnlockConditionType.OwnItem:
                    return saveData.ProductData.IsOwned(value);
            }
            return false;
        }
    }
}
