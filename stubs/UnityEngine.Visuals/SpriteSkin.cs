// Stand-in for Unity's 2D Animation package (UnityEngine.U2D.Animation.SpriteSkin): the bones a skinned sprite follows, kept as references; no mesh is deformed.
namespace UnityEngine.U2D.Animation
{
    public class SpriteSkin : MonoBehaviour
    {
        [SerializeField] private Transform m_RootBone;
        [SerializeField] private Transform[] m_BoneTransforms = new Transform[0];

        public Transform rootBone
        {
            get => m_RootBone;
            set => m_RootBone = value;
        }

        public Transform[] boneTransforms
        {
            get => m_BoneTransforms;
            set => m_BoneTransforms = value;
        }
    }
}
