namespace WelbeVel.MoreGames
{
    /// <summary>
    /// Rotation directions.
    /// </summary>
    public enum TweenRotationDirection { Clockwise, CounterClockwise }
}
