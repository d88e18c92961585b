namespace ThrowIO
{
    /// <summary>
    /// An item WeightedRandomization.Choose can draw, with chance proportional to its weight.
    /// </summary>
    public interface IWeighted
    {
        int GetWeight();
    }
}
