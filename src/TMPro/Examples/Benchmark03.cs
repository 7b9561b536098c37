/*
 * Spawns NumberOfNPC text objects at the world origin in Start, each showing a yellow "@" at font
 * size 96, so all of them overlap in one spot. SpawnType 0 gives each object a TextMeshPro
 * component, and any other value gives it a legacy TextMesh that uses TheFont.
 */
using UnityEngine;

namespace TMPro.Examples
{
    public class Benchmark03 : MonoBehaviour
    {

        public int SpawnType;
        public int NumberOfNPC = 12;
        public Font TheFont;

        void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
            for (int i = 0; i < NumberOfNPC; i++)
            {
                if (SpawnType == 0)
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMeshPro tmpro = go.AddComponent<TextMeshPro>();
                    tmpro.fontSize = 96;
                    tmpro.text = "@";
                    tmpro.color = new Color32(255, 255, 0, 255);
                }
                else
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMesh textMesh = go.AddComponent<TextMesh>();
                    // Only this branch reads TheFont, so TheFont must be assigned whenever
                    // SpawnType is nonzero. The renderer's shared material is set from the font's
                    // material, and the font itself is assigned on the next line.
                    textMesh.GetComponent<Renderer>().sharedMaterial = TheFont.material;
                    textMesh.font = TheFont;
                    textMesh.anchor = TextAnchor.MiddleCenter;
                    textMesh.fontSize = 96;
                    textMesh.color = new Color32(255, 255, 0, 255);
                    textMesh.text = "@";

                }
            }
        }
    }
}
