using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TPC_Controller.DZInteractiveObject
{
    /// <summary>
    /// Something that takes part in an interaction: a swing, a hit, a weapon being held.
    /// </summary>
    public class Interaction
    {
    }

    public class AttackInteraction : Interaction
    {
        public float PowerMultiplier = 1;
    }

    public class DamageParameters
    {
        public readonly InteractiveObject Target;
        /// <summary>
        /// The hit's power, its attack's multiplier included.
        /// </summary>
        public readonly float Power;
        public readonly Vector3 Direction;
        public readonly Vector3 Point;
        /// <summary>
        /// The attack's power multiplier; above 1 for a power attack, which a block does not stop.
        /// </summary>
        public readonly float Extra;

        public DamageParameters(InteractiveObject target, float power, Vector3 direction, Vector3 point, float extra)
        {
            Target = target;
            Power = power;
            Direction = direction;
            Point = point;
            Extra = extra;
        }
    }

    public class DamageInteraction : Interaction
    {
        public readonly Human Source;
        public readonly DamageParameters Parameters;
        public readonly MeleeWeapon Weapon;
        public readonly InteractiveObject Target;

        public DamageInteraction(Human source, DamageParameters parameters, MeleeWeapon weapon, InteractiveObject target)
        {
            Source = source;
            Parameters = parameters;
            Weapon = weapon;
            Target = target;
        }
    }

    public class InteractiveObject : MonoBehaviour
    {
        private static readonly List<InteractiveObject> _all = new List<InteractiveObject>();

        public static Action<InteractiveObject> OnInteractiveObjectCreated;
        public static Action<InteractiveObject> OnInteractiveObjectDestroyed;

        /// <summary>
        /// Raised before the interaction takes effect, so a handler may change it.
        /// </summary>
        public Action<Interaction> OnAddActiveInteraction;

        protected readonly List<Interaction> _activeInteractions = new List<Interaction>();

        public Transform ObjTransform
        {
            get { return transform; }
        }

        public Interaction[] ActiveInteractions
        {
            get { return _activeInteractions.ToArray(); }
        }

        public static InteractiveObject[] GetAll()
        {
            return _all.Where(o => o != null).ToArray();
        }

        protected virtual void Awake()
        {
            _all.Add(this);
            if (OnInteractiveObjectCreated != null) OnInteractiveObjectCreated(this);
        }

        protected virtual void OnDestroy()
        {
            _all.Remove(this);
            if (OnInteractiveObjectDestroyed != null) OnInteractiveObjectDestroyed(this);
        }

        public void AddActiveInteraction(Interaction interaction)
        {
            if (OnAddActiveInteraction != null) OnAddActiveInteraction(interaction);
            _activeInteractions.Add(interaction);
            ApplyInteraction(interaction);
        }

        protected virtual void ApplyInteraction(Interaction interaction)
        {
        }
    }

    /// <summary>
    /// A weapon in the arena: while its holder lives it holds a holding interaction; dropped, it lies
    /// without one until destroyed.
    /// </summary>
    public class MeleeWeapon : InteractiveObject
    {
        public DZ_RPG_Engine.Weapon Weapon;
        public Human Holder;
        private Interaction _holding;

        public void Take(Human holder)
        {
            Holder = holder;
            transform.SetParent(holder.ObjTransform, false);
            _holding = new Interaction();
            AddActiveInteraction(_holding);
        }

        public void Drop()
        {
            transform.SetParent(null, true);
            _activeInteractions.Remove(_holding);
            _holding = null;
        }
    }
}
