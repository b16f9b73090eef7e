using System.Collections.Generic;
using UnityEngine;

namespace FenvaNix
{
    public class FloatJalvonorPanel : WPanel
    {
        private Transform _item_templet_tf;
        private Transform _current_jalvonor_tf;
        private Transform _jalvonor_item_pool_tf;

        private Vector3 floatmsg_start_pos = Vector3.up * 150;
        private Vector3 _targetPos = Vector3.up * 150;
        private List<string> _waitJalvonorList = new List<string>();
        private List<FloatJalvonorComponent> _allComponentList = new List<FloatJalvonorComponent>();

        public FloatJalvonorPanel() : base("floatmsg_panel", 2000) { }

        public override void DoStart()
        {
            base.DoStart();
            _item_templet_tf = GetComponentInNode<Transform>("jalvonor_item_templet");
            _current_jalvonor_tf = GetComponentInNode<Transform>("current_jalvonor");
            _jalvonor_item_pool_tf = GetComponentInNode<Transform>("jalvonor_item_pool");
        }
        public override void DoUpdate() {
            base.DoUpdate();
            if(_waitJalvonorList.Count > 0)
            {
                if(_item_templet_tf != null)
                {
                    GameObject _instance = null;
                    if (_jalvonor_item_pool_tf.childCount > 0)
                    {
                        _instance = _jalvonor_item_pool_tf.GetChild(0).gameObject;
                    }
                    else
                    {
                        _instance = GameObject.Instantiate(_item_templet_tf.gameObject, _current_jalvonor_tf);
                    }
                    _instance.transform.SetParent(_current_jalvonor_tf);
                    _instance.SetActive(true);
                    var jalvonor = new FloatJalvonorComponent(_waitJalvonorList[0], _instance, _jalvonor_item_pool_tf);
                    if (_targetPos == floatmsg_start_pos)
                    {
                        _targetPos += Vector3.up * jalvonor.rectTf.sizeDelta.y / 2;
                    }
                    else
                    {
                        _targetPos += Vector3.up * jalvonor.rectTf.sizeDelta.y;
                    }
                    jalvonor.rectTf.localPosition = new Vector3(_targetPos.x, -_targetPos.y, _targetPos.z) + floatmsg_start_pos;
                    _allComponentList.Add(jalvonor);
                }
                _waitJalvonorList.RemoveAt(0);
            }
            int i = 0, imax = _allComponentList.Count;
            for (; i < imax; i++)
            {
                if (_allComponentList[i].isDestroyed)
                {
                    _allComponentList.RemoveAt(i);
                    --i;
                    --imax;
                    continue;
                }

                _allComponentList[i].DoUpdate();
            }
            if (_current_jalvonor_tf != null && (Vector3.Distance(_current_jalvonor_tf.localPosition, _targetPos) > 0.0001f))
            {
                _current_jalvonor_tf.localPosition = Vector3.Lerp(_current_jalvonor_tf.localPosition, _targetPos, 0.4f);
            }
            if(_allComponentList.Count == 0)
            {
                WEntry.instance.GetManager<UIManager>().ClosePanel(GetType());
            }
        }
        public void FloatJalvonor(string content)
        {
            _waitJalvonorList.Add(content);
            if (!isOpened)
            {
                WEntry.instance.GetManager<UIManager>().OpenPanel(GetType());
            }
        }
    }
}
