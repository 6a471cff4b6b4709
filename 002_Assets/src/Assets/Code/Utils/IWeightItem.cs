namespace Assets.Code.Utils
{
    /// <summary>
    /// An item that MyUtils.WeightRandomOne picks with the chance of its weight among the total.
    /// </summary>
    public interface IWeightItem
    {
        /// <summary>
        /// For example, weights 1 and 3 are picked a quarter and three quarters of the time.
        /// </summary>
        int Weight { get; }
    }
}
