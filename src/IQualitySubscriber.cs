/// <summary>
/// Told by QualityController when the graphics quality changes.
/// </summary>
public interface IQualitySubscriber
{
    void QualityChanged(Quality quality);
}
