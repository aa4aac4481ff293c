/*
 * Fills this object with vertical rows of copies of a template tile. In Awake the template comes
 * from the field or from a child named "tileItem". Unless fillWidth is set, rows are stacked from
 * the top of the base UI height downward, each copy parented here and named the template name plus
 * its index. The template is then destroyed and the field is pointed at the copy with index 0.
 */
using UnityEngine;

/// <summary>
/// Грид из спрайтов вводящий элементы для холста
/// </summary>
public class TileBuilder : MonoBehaviour
{
    public GameObject tileInstance;

    public bool fillWidth = false;

    private void Awake()
    {
        // инстанс спрайта элемента холста
        if (tileInstance == null)
        {
            tileInstance = gameObject.FindChild("tileItem");
        }
        if (!tileInstance && Debug.isDebugBuild)
        {
            Debug.LogError(gameObject.name + " component TileBuilder say tileInstance is null");
        }

        string _tileName = tileInstance.gameObject.name;

        if (!this.fillWidth)
        {
            float _tileItemHeight = tileInstance.GetComponent<Renderer>().bounds.size.y;
            float _tileItemHalfHeight = 0.5f * _tileItemHeight;

            Vector3 _pos = tileInstance.transform.localPosition;

            //+ 0.5f - позволяет округлить значение до большего целочисленного
            int rowCount = (int)(0.5f + 2.0f * MgCommonUtils.baseOrtographicSizeToUI / _tileItemHeight);
            // The first centre sits half a tile below the top. Example: base 5 and tile height 2
            // give rowCount (int)(0.5 + 5) = 5, with centres at 4, 2, 0, -2 and -4.
            _pos.y = MgCommonUtils.baseOrtographicSizeToUI - _tileItemHalfHeight;  // ^ (_rows - 1)

            GameObject _newTile;

            for (int i = 0; i < rowCount; i++)
            {
                _newTile = Instantiate(tileInstance, tileInstance.transform.localPosition, Quaternion.identity) as GameObject;

                _newTile.name = _tileName + i.ToString();
                _newTile.transform.parent = this.gameObject.transform;
                _newTile.transform.localPosition = _pos;

                _pos.y -= _tileItemHeight;
            }
        }

        // Destroy takes effect after this frame, so the lookup that follows finds the "…0" copy,
        // which exists only when rows were built.
        Destroy(tileInstance);
        tileInstance = gameObject.FindChild(_tileName + "0");
    }
}
