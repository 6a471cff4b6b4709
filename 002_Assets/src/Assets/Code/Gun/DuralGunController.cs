namespace Assets.Code.Gun
{
    /// <summary>
    /// 双枪：两把枪一起拿，枪的朝向由预制体定好，不加待机的随机朝向
    /// </summary>
    public class DuralGunController : GunController
    {
    }
}
