/*
 * Builds a flat mesh for one colour-fill item. The constructor loads the panel prefab. When the
 * prefab is ready, InitGameObject reads this item's row from the colour-fill sheet, turns each
 * jigsaw coordinate into a vertex on the z = 0 plane, copies triangle indices from
 * render_information, and adds a child object with a mesh filter and renderer. Each DoUpdate then
 * rebuilds that mesh from the stored arrays, so InitGameObject must have run first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FenvaNix
{
    public class ColorFillEntity : WEntity
    {
        private int entity_id;
        private Vector3[] vertices;
        private int[] triangles;
        private Mesh mesh;

        public ColorFillEntity(int _entity_id) : base(WEntry.instance.GetLogic<WEntityPool>(), false)
        {
            LoadGameObject("bundle_resources/assets/wmodels/colorfill/cfpanel_item.prefab.bundle", false);
            entity_id = _entity_id;
        }

        //初始化数据
        protected override void InitGameObject()
        {
            base.InitGameObject();
            if (loadGameobject != null)
            {
                ColorfillRowData colorfillRowData =
                    WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<ColorfillSheetData>(string.Empty).GetRowData(entity_id);
                List<BaseIntList> data = colorfillRowData.jigsaw_coordinates;
                vertices = new Vector3[data.Count];
                int index = 0;
                foreach (var intList in data)
                {
                    // Only the first two ints of each coordinate entry are used, as x and y; any
                    // further values are ignored.
                    float x = (float)intList.list[0];
                    float y = (float)intList.list[1];
                    vertices[index] = new Vector3(x, y, 0);
                    index++;
                }

                // For n coordinates this takes (n - 3) * 3 indices. For example, 6 coordinates
                // give 9 indices, which is three triangles. It needs at least three coordinates
                // and at least that many render_information entries.
                int triangelNum = (data.Count - 1 - 2) * 3;
                triangles = new int[triangelNum];
                for (int i = 0; i < triangelNum; i++)
                {
                    triangles[i] = colorfillRowData.render_information[i];
                }
                GameObject gameObject=new GameObject();
                gameObject.transform.SetParent(loadGameobject.transform);
                gameObject.AddComponent<MeshFilter>();
                gameObject.AddComponent<MeshRenderer>();
                // Reading MeshFilter.mesh gives this filter its own mesh instance, which DoUpdate
                // then writes into.
                mesh = gameObject.GetComponent<MeshFilter>().mesh;
                mesh.Clear();
            }
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
            if (loadGameobject != null)
            {
                // Clearing first drops the old triangles, so assigning vertices never leaves
                // indices that point past the new vertex count.
                mesh.Clear();
                mesh.vertices = vertices;
                mesh.triangles = triangles;
            }
        }
    }
}
