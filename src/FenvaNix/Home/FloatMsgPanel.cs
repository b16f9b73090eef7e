/*
 * Shows queued floating messages as a stack. FloatMsg queues text and opens the panel if needed.
 * Each DoUpdate takes at most one queued message, reuses a pooled item or clones the template, and
 * places it below the previous one while the container glides upward. Live message components are
 * updated every frame and dropped once destroyed, and the panel closes itself when none remain.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FenvaNix
{
    public class FloatMsgPanel : WPanel
    {
        private Transform _item_templet_tf;
        private Transform _current_msg_tf;
        private Transform _msg_item_pool_tf;

        /// <summary>
        /// _targetPos starts equal to this baseline, and that equality is how the first placed
        /// message is recognised.
        /// </summary>
        private Vector3 floatmsg_start_pos = Vector3.up * 150;
        private Vector3 _targetPos = Vector3.up * 150;
        /// <summary>
        /// Messages waiting to be shown, taken one per frame in arrival order.
        /// </summary>
        private List<string> _waitMsgList = new List<string>();
        private List<FloatMsgComponent> _allComponentList = new List<FloatMsgComponent>();

        public FloatMsgPanel() : base("floatmsg_panel", 2000) { }

        public override void DoStart()
        {
            base.DoStart();
            _item_templet_tf = GetComponentInNode<Transform>("jalvonor_item_templet");
            _current_msg_tf = GetComponentInNode<Transform>("current_jalvonor");
            _msg_item_pool_tf = GetComponentInNode<Transform>("jalvonor_item_pool");
        }
        public override void DoUpdate() {
            base.DoUpdate();
            if(_waitMsgList.Count > 0)
            {
                if(_item_templet_tf != null)
                {
                    GameObject _instance = null;
                    // Reuses the pool container's first child when there is one, otherwise clones
                    // the template. Either way the item is reparented under the current container.
                    if (_msg_item_pool_tf.childCount > 0)
                    {
                        _instance = _msg_item_pool_tf.GetChild(0).gameObject;
                    }
                    else
                    {
                        _instance = GameObject.Instantiate(_item_templet_tf.gameObject, _current_msg_tf);
                    }
                    _instance.transform.SetParent(_current_msg_tf);
                    _instance.SetActive(true);
                    var msg = new FloatMsgComponent(_waitMsgList[0], _instance, _msg_item_pool_tf);
                    // The first message moves the target by half its height and later ones by a
                    // full height. With 80-high items, the target y goes 150 + 40 = 190, then 270.
                    if (_targetPos == floatmsg_start_pos)
                    {
                        _targetPos += Vector3.up * msg.rectTf.sizeDelta.y / 2;
                    }
                    else
                    {
                        _targetPos += Vector3.up * msg.rectTf.sizeDelta.y;
                    }
                    // The item's y is 150 minus the target y: -40 for target 190, then -120 for
                    // 270. Once the container reaches its target, the newest item sits at 150 and
                    // older ones are pushed up by its height.
                    msg.rectTf.localPosition = new Vector3(_targetPos.x, -_targetPos.y, _targetPos.z) + floatmsg_start_pos;
                    _allComponentList.Add(msg);
                }
                // The message is dequeued even without a template, so it is dropped rather than
                // kept waiting.
                _waitMsgList.RemoveAt(0);
            }
            int i = 0, imax = _allComponentList.Count;
            for (; i < imax; i++)
            {
                // Removing in place: i and imax step back so the element that shifts into slot i
                // is not skipped.
                if (_allComponentList[i].isDestroyed)
                {
                    _allComponentList.RemoveAt(i);
                    --i;
                    --imax;
                    continue;
                }

                _allComponentList[i].DoUpdate();
            }
            if (_current_msg_tf != null && (Vector3.Distance(_current_msg_tf.localPosition, _targetPos) > 0.0001f))
            {
                // Moves 40% of the remaining distance each frame, an eased approach that stops
                // once within 0.0001.
                _current_msg_tf.localPosition = Vector3.Lerp(_current_msg_tf.localPosition, _targetPos, 0.4f);
            }
            // Closing relies on FloatMsg reopening the panel when the next message arrives.
            if(_allComponentList.Count == 0)
            {
                WEntry.instance.GetManager<UIManager>().ClosePanel(GetType());
            }
        }
        public void FloatMsg(string content)
        {
            _waitMsgList.Add(content);
            if (!isOpened)
            {
                WEntry.instance.GetManager<UIManager>().OpenPanel(GetType());
            }
        }
    }
}
