using Assets.Code.Core;

public class LogoHitButtonController : HitButtonController
{
    /// <summary>
    /// Re-enables hitting, then reports the HitLogo special achievement.
    /// </summary>
    public override void HandleHitEvent()
    {
        HitButtonController.SetCanHit(true);
        GlobalNofitier.Instance.Send(GlobalEvent.SpecialAchieveEvent, new GlobalEventArgs { Arg0 = (int)Assets.Code.Models.Task.SpecialTaskConditionType.HitLogo });
    }
}
