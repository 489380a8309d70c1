using UnityEngine;

public class OceanLineScript : MonoBehaviour
{
    Vector3 pos;

    /// <summary>
    /// Lifts lines other than the main one by 0.1 in offset terms so they trail it.
    /// </summary>
    float yOffset = 0.0f;

    Vector3 delta;
    Vector3 targetPos = new Vector3();

    // Start is called before the first frame update
    void Start()
    {
        pos = transform.position;
        if (IngameOceanManager.Instance != null)
            IngameOceanManager.Instance.OceanUpdateDel += LineUpdate;
        if (gameObject.name != "OceanLineObject")
            yOffset = 0.1f;
    }

    void OnDisable()
    {
        if (IngameOceanManager.Instance != null)
            IngameOceanManager.Instance.OceanUpdateDel -= LineUpdate;
    }

    //물의 높이 업데이트 시 불림. (파도 중심 높이가) 1일 때 (바다의 시작점) 20, -0.4 일 때 10 (바다의 끝점)이 되도록
    void LineUpdate(float offset)
    {
        targetPos.y = IngameOceanManager.Instance.yStartPos - IngameOceanManager.Instance.yLength * (0.5f + offset - yOffset);
        delta = targetPos - transform.position;
        delta.x = 0; delta.z = 0;
        transform.Translate(delta);
    }
}
