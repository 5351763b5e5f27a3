public class UpdateInterval
{
    public float interval;
    public float elapsed;

    public UpdateInterval(float interval, float elapsed = 0f)
    {
        this.interval = interval;
        this.elapsed = elapsed;
    }

    /// <summary>
    /// Adds the time; true once the interval has passed, starting over.
    /// </summary>
    public bool IsTimeHasCome(float deltaTime)
    {
        elapsed += deltaTime;
        if (elapsed < interval)
        {
            return false;
        }
        elapsed = 0f;
        return true;
    }
}
