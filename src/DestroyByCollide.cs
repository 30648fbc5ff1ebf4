using UnityEngine;

/// <summary>
/// The fire of a firecracker: once lit it climbs the string for UpTime seconds, and each cracker of
/// the same firecracker that it touches bursts.
/// </summary>
public class DestroyByCollide : MonoBehaviour
{
    public bool StartMove;
    public float UpTime = 3;

    const float climbSpeed = 0.5f;
    float m_Time;

    void Update()
    {
        if (!StartMove || m_Time >= UpTime)
        {
            return;
        }
        m_Time += Time.deltaTime;
        transform.localPosition += Vector3.up * climbSpeed * Time.deltaTime;
    }

    void OnTriggerEnter(Collider other)
    {
        if (StartMove && other.transform.parent == transform.parent)
        {
            Destroy(other.gameObject);
        }
    }
}
