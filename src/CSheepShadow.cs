/*
 * Keeps a shadow under its sheep each frame. It copies the sheep's active state, resizes itself
 * from the sheep's current size by direction of travel, and sits a fixed distance below the sheep
 * without turning. SetSheep must be called before the first Update, and Init sets the reference
 * size the offset is computed from.
 */
using UnityEngine;

public class CSheepShadow : MonoBehaviour
{
    CSheep m_Sheep;
    Vector2 m_InitialSizeDelta;
    RectTransform m_RT;
    Vector3 m_DeltaPos;



    // Constructor ------------------------------------------
    // ------------------------------------------------------
    void Awake()
    {
        // The shadow must sit on a RectTransform; it is cached here for the size changes in
        // Update.
        m_RT = transform as RectTransform;
        m_DeltaPos = new Vector3();
    }

    public void SetSheep(CSheep Sheep)
    {
        m_Sheep = Sheep;
    }

    public void Init(Vector3 LocalScale, Vector2 InitialSizeDelta)
    {
        transform.localScale = LocalScale;
        m_InitialSizeDelta = InitialSizeDelta;
        m_RT.sizeDelta = m_InitialSizeDelta;
    }

    // Logic ------------------------------------------------
    // ------------------------------------------------------
    void Update()
    {
        // Once the shadow deactivates itself its Update stops, so it shows again only when
        // activated from outside, as CSheep.Reset does.
        bool visibleSheep = m_Sheep.gameObject.activeSelf;
        gameObject.SetActive(visibleSheep);
        if (!visibleSheep)
        {
            return;
        }

        RectTransform RT_Sheep = m_Sheep.transform as RectTransform;
        // A vertical run gives a narrow, tall shadow and a horizontal run a wide, flat one; a
        // 40×40 sheep gives 20×24 or 28×20.
        switch (m_Sheep.GetDirection())
        {
            case CGlobalVar.EDirection.Top:
            case CGlobalVar.EDirection.Down:
                m_RT.sizeDelta = new Vector2(RT_Sheep.sizeDelta.x * 0.5f, RT_Sheep.sizeDelta.y * 0.6f);
                break;
            default:
                m_RT.sizeDelta = new Vector2(RT_Sheep.sizeDelta.x * 0.7f, RT_Sheep.sizeDelta.y * 0.5f);
                break;
        }


        Vector3 P = m_Sheep.transform.position;
        // Both cases give the same offset: down by 0.3 of the reference height, for example 12 for
        // a height of 40.
        switch (m_Sheep.GetDirection())
        {
            case CGlobalVar.EDirection.Top:
            case CGlobalVar.EDirection.Down:
                m_DeltaPos = new Vector3(0f, -m_InitialSizeDelta.y * 0.3f, 0f);
                break;
            default:
                m_DeltaPos = new Vector3(0f, -m_InitialSizeDelta.y * 0.3f, 0f);
                break;
        }

        // Identity rotation keeps the shadow upright while the sheep rotates with its direction.
        transform.SetPositionAndRotation(P + m_DeltaPos, Quaternion.identity);
    }

}
