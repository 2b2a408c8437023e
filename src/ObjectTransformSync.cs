/*
 * Keeps a networked object's position and rotation in step across Photon clients. The owner sends
 * a position plus either a full rotation or only the Y angle, and refreshes those values once
 * every SyncInterval writes. Other clients store what arrives and, after the first packet, ease
 * the transform toward it each frame, snapping when it is far off. After UseSelfUpdate,
 * SetTransform supplies the pose to send, and remote clients must call UpdateTransform instead of
 * relying on Update.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))] //This means it is required to have a PhotonView component on the GameObject
public class ObjectTransformSync : MonoBehaviour, IPunObservable
{
    PhotonView m_PhotonView;
    private Vector3 m_NetworkPos;
    private Quaternion m_NetworkRot = Quaternion.identity;
    private Vector3 m_SetPos;
    private Quaternion m_SetRot = Quaternion.identity;
    private int m_SyncCallCnt;

    /// <summary>
    /// Multiplied by frame time to give the Lerp fraction; for example, 0.02 s times 5 moves the
    /// object 10% of the remaining gap per frame.
    /// </summary>
    public float SmoothingDelay = 5;
    public float TeleportIfDistanceGreaterThan = 5;
    /// <summary>
    /// Must match on sender and receivers, because it changes the count and types of values in the
    /// stream.
    /// </summary>
    public bool OnlyYAngle = false;
    public int SyncInterval = 3; // 何回OnPhotonSerializeView()を呼んだら送信データを更新するか
    private float m_Angle;
    private bool m_ReceiveNetworkUpdate;
    private bool AutoUpdate = true;

    // 自前での位置更新
    public void UseSelfUpdate()
    {
        AutoUpdate = false;
    }

    void Awake()
    {
        m_PhotonView = GetComponent<PhotonView>();
        m_SyncCallCnt = 0;
        m_SetPos = transform.position;
    }

    void Update()
    {
        // The m_ReceiveNetworkUpdate check skips frames before the first packet, so the object is
        // not pulled toward the default zero position.
        if ((m_PhotonView == null) || m_PhotonView.isMine || !PhotonNetwork.connected || !m_ReceiveNetworkUpdate)
        {
            return;
        }

        if (AutoUpdate)
        {
            transform.position = UpdatePosition(transform.position);
            transform.rotation = UpdateRotation(transform.rotation);
        }
    }

    // 送受データの定義
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            if(AutoUpdate) SerializeData(transform.position, transform.rotation, stream, info);
            else           SerializeData(m_SetPos, m_SetRot, stream, info);
        }
        else
        {
            //Network player, receive data
            m_NetworkPos = (Vector3)stream.ReceiveNext();

            if (OnlyYAngle)
            {
                m_Angle = (float)stream.ReceiveNext();
                m_NetworkRot.eulerAngles = new Vector3(0, m_Angle, 0);
            }
            else
            {
                m_NetworkRot = (Quaternion)stream.ReceiveNext();
            }

            m_ReceiveNetworkUpdate = true;
        }
    }

    // データを送信
    private void SerializeData(Vector3 pos, Quaternion rot, PhotonStream stream, PhotonMessageInfo info)
    {
        CheckSyncInterval(pos, rot);

        stream.SendNext(m_NetworkPos);
        if (OnlyYAngle)
        {
            stream.SendNext(m_Angle);
        }
        else
        {
            stream.SendNext(m_NetworkRot);
        }
    }

    // 送信間隔の管理（間隔ごとに送信データを更新）
    private void CheckSyncInterval(Vector3 pos, Quaternion rot)
    {
        // Takes a fresh snapshot only at count zero: with SyncInterval 3, writes 0, 3 and 6 send
        // new values and the others resend them.
        if (m_SyncCallCnt == 0)
        {
            m_NetworkPos = pos;
            m_NetworkRot = rot;
            m_Angle = rot.eulerAngles.y;
        }
            
        m_SyncCallCnt++;
        if (m_SyncCallCnt >= SyncInterval)
        {
            m_SyncCallCnt = 0;
        }
    }

    // 位置を更新
    private Vector3 UpdatePosition(Vector3 currentPos)
    {
        float pastTime = Time.deltaTime * SmoothingDelay;
        currentPos = Vector3.Lerp(currentPos, m_NetworkPos, pastTime);
            
        // Checked after the Lerp step: with a 20-unit gap and fraction 0.1 the object would still
        // be 18 units away, above 5, so it jumps to the received position.
        if (Vector3.Distance(currentPos, m_NetworkPos) > TeleportIfDistanceGreaterThan)
        {
            currentPos = m_NetworkPos;
        }

        return currentPos;
    }

    // 角度を更新
    private Quaternion UpdateRotation(Quaternion currentRotation)
    {
        float pastTime = Time.deltaTime * SmoothingDelay;
        return Quaternion.Lerp(currentRotation, m_NetworkRot, pastTime);
    }

    // 自前更新時の送信位置/角度を設定
    public void SetTransform(Transform trans)
    {
        // In automatic mode sends read the live transform, so the stored pose is not used.
        if (AutoUpdate)
        {
            return;
        }
        
        m_SetPos = trans.position;
        m_SetRot = trans.rotation;
    }

    // position値の更新
    public void UpdateTransform()
    {
        if (AutoUpdate)
        {
            return;
        }

        if ((m_PhotonView == null) || m_PhotonView.isMine || !PhotonNetwork.connected || !m_ReceiveNetworkUpdate)
        {
            return;
        }

        transform.position = UpdatePosition(transform.position);
        transform.rotation = UpdateRotation(transform.rotation);
    }
}
