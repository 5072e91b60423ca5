/// <summary>
/// Told by the network manager when the Photon master client changes.
/// </summary>
public interface IMasterChangeSubscriber
{
    void MasterChanged();
}
