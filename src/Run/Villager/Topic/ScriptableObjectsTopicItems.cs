/*
 * Topic list asset whose per-item initialization runs the base item setup and then links each
 * topic's liked and disliked interests back to that topic.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.ScriptableData;
using UnityEngine;

namespace Kingdom.Run.Villager.Topic
{
    /// <summary>
    /// Topic items list
    /// </summary>
    [CreateAssetMenu(fileName = "Topic Items 01", menuName = "Kingdom/Villager/Topic/New Topic Items")]
    public class ScriptableObjectsTopicItems : ScriptableObjectsItems<Topic>
    {
        #region Methods

        /// <summary>
        /// Handle item init
        /// </summary>
        /// <param name="item"></param>
        protected override void InitItem(Topic item)
        {
            base.InitItem(item);
            // Without this link, each interest's LinkedTopic stays unset, so its answer loca keys,
            // built from LinkedTopic.Id, cannot resolve.
            item.InitTopicInterests();
        }

        #endregion
    }
}
