// The Unity stand-in: a plain animator for the game's scripts. Its controller is the project's animation data:
// states entered by a trigger or while a bool is true, with a length, timed events and state machine
// behaviours; with root motion, a sideways and a forward float move the transform, through its character
// controller where it has one.
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
    }

    public class AnimatorState
    {
        public string name;
        public string trigger;
        public string whileBool;
        public float length = 1;
        public List<AnimationEvent> events = new List<AnimationEvent>();
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
    }

    public class RuntimeAnimatorController : Object
    {
        public List<string> layers = new List<string> { "Base Layer" };
        public List<AnimatorState> states = new List<AnimatorState>();
        public string sidewaysParameter;
        public string forwardParameter;
        public float moveSpeed;
    }

    /// <summary>
    /// Carries no data here, unlike Unity's, which holds the state's hash, normalized time and
    /// length.
    /// </summary>
    public struct AnimatorStateInfo { }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class ScriptableObject : Object { }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;
        public AnimatorCullingMode cullingMode;

        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly HashSet<string> triggers = new HashSet<string>();
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        readonly Dictionary<AvatarIKGoal, Vector3> ikPositions = new Dictionary<AvatarIKGoal, Vector3>();
        readonly Dictionary<AvatarIKGoal, Quaternion> ikRotations = new Dictionary<AvatarIKGoal, Quaternion>();
        readonly Dictionary<AvatarIKGoal, float> ikWeights = new Dictionary<AvatarIKGoal, float>();
        AnimatorState current;
        float stateTime;

        public bool isInitialized { get; private set; }

        /// <summary>The state playing now, or null.</summary>
        public string CurrentState => current?.name;

        /// <summary>
        /// Any name is accepted and stored, unlike Unity, which warns about a parameter the
        /// controller lacks.
        /// </summary>
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetTrigger(string name) => triggers.Add(name);

        public int GetLayerIndex(string layerName) => runtimeAnimatorController != null ? runtimeAnimatorController.layers.IndexOf(layerName) : -1;
        /// <summary>
        /// Layer weights, IK targets and IK weights are only stored here and move no bones, unlike
        /// Unity, which blends layers and poses IK limbs.
        /// </summary>
        public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;

        public void SetIKPosition(AvatarIKGoal goal, Vector3 p) => ikPositions[goal] = p;
        public void SetIKRotation(AvatarIKGoal goal, Quaternion r) => ikRotations[goal] = r;
        public void SetIKPositionWeight(AvatarIKGoal goal, float w) => ikWeights[goal] = w;
        public void SetIKRotationWeight(AvatarIKGoal goal, float w) => ikWeights[goal] = w;

        internal override bool Ticks => true;

        /// <summary>Deactivating the object starts the state machine over, as in Unity.</summary>
        internal void Rewind()
        {
            current = null;
            triggers.Clear();
        }

        internal override void EngineTick()
        {
            isInitialized = true;
            float dt = Host.FrameTime;
            RuntimeAnimatorController c = runtimeAnimatorController;
            if (c != null)
            {
                // Root motion comes from the forward and sideways floats times moveSpeed, not from
                // animation clips as in Unity.
                if (applyRootMotion && c.moveSpeed > 0)
                {
                    Vector3 f = transform.forward, r = transform.right;
                    f.y = 0;
                    r.y = 0;
                    float fb = c.forwardParameter != null ? GetFloat(c.forwardParameter) : 0;
                    float lr = c.sidewaysParameter != null ? GetFloat(c.sidewaysParameter) : 0;
                    Vector3 move = (f.normalized * fb + r.normalized * lr) * c.moveSpeed * dt;
                    CharacterController cc = GetComponent<CharacterController>();
                    if (cc != null && cc.Live) cc.Move(move);
                    else transform.position += move;
                }
                UpdateStates(c, dt);
            }
            // OnAnimatorIK reaches every active script each tick with layer 0, unlike Unity, which
            // calls it for each layer that has IK Pass on.
            if (!destroyed && gameObject.activeInHierarchy)
                foreach (Component mb in gameObject.components.ToArray())
                    if (mb is MonoBehaviour m && m.isActiveAndEnabled) Messages.Call(m.messages.OnAnimatorIK, m, 0);
        }

        void UpdateStates(RuntimeAnimatorController c, float dt)
        {
            AnimatorState next = null;
            foreach (AnimatorState s in c.states)
                if (s.trigger != null && triggers.Remove(s.trigger)) { next = s; break; }
            if (next == null && current == null)
                foreach (AnimatorState s in c.states)
                    if (s.whileBool != null && GetBool(s.whileBool)) { next = s; break; }
            // A new state starts at once with no blend, unlike Unity's timed transitions.
            if (next != null)
            {
                Exit();
                if (!destroyed && gameObject.activeInHierarchy) Enter(next);
                return;
            }
            if (current == null) return;
            AnimatorState playing = current;
            float before = stateTime;
            stateTime += dt;
            foreach (AnimationEvent e in playing.events)
                if (e.time > before && e.time <= stateTime && current == playing)
                    Host.AnimationEvent(gameObject, e.functionName, e.intParameter);
            if (current != playing || stateTime < playing.length) return;
            if (playing.whileBool != null && GetBool(playing.whileBool)) stateTime -= playing.length;
            else Exit();
        }

        void Enter(AnimatorState s)
        {
            current = s;
            stateTime = 0;
            foreach (StateMachineBehaviour b in s.behaviours) Guard(() => b.OnStateEnter(this, new AnimatorStateInfo(), 0));
        }

        static void Guard(System.Action act)
        {
            try { act(); }
            catch (System.Exception e) { Debug.LogException(e); }
        }

        void Exit()
        {
            if (current == null) return;
            AnimatorState s = current;
            current = null;
            foreach (StateMachineBehaviour b in s.behaviours) Guard(() => b.OnStateExit(this, new AnimatorStateInfo(), 0));
        }
    }
}
