using UnityEngine.UI;

/// <summary>
/// 描画しない当たり判定だけのGraphic
/// </summary>
public class GraphicCast : Graphic {
}
