namespace Assets.Scripts.Unity.Conditions
{
    public interface ICondition
    {
        /// <summary>
        ///     Whether the condition is met.
        /// </summary>
        bool Held { get; }
    }
}
