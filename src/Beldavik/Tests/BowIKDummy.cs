/*
 * Equips a bow and quiver on a standing test character and plays the draw-and-shoot cycle from
 * animation events, so bow IK and arrow handling can be checked in isolation. If a runtime avatar
 * generator is present, equipping waits until the avatar is created and its weapon sockets are
 * known; otherwise equipment loads in Awake. The m_attack toggle drives the animator, whose events
 * spawn an arrow in the off hand, draw and release the string, and fire, cancel, hide or show the
 * arrow. m_projectileInstance holds the arrow currently in hand and is cleared once that arrow is
 * fired or cancelled.
 */
using UnityEngine;
using System.Collections;

using Beldavik.Customization;

namespace Beldavik.Tests
{
    public class BowIKDummy : MonoBehaviour
    {
        [SerializeField]
        private int m_weaponItemID;

        [SerializeField]
        private int m_quiverItemID;

        /// <summary>
        /// Set in the Inspector to start or stop the attack animation.
        /// </summary>
        [SerializeField]
        private bool m_attack;

        private Animator m_animator;
        /// <summary>
        /// Filled only from the avatar prefab settings; socket lookups search this array by name.
        /// </summary>
        private Transform[] m_weaponSockets;
        private CombatProjectile m_arrowProjectile;
        /// <summary>
        /// The arrow held in the off hand. A non-null value means one is nocked, which also blocks
        /// a second spawn.
        /// </summary>
        private PooledProjectile m_projectileInstance;
        private EquipableItem m_weapon;
        private EquipableItem m_quiver;
        private Character m_character;
        private BowIK m_bowIK;

        private void Awake()
        {
            RuntimeAvatarGenerator generator = GetComponent<RuntimeAvatarGenerator>();
            if (generator != null)
            {
                generator.CharacterCreated += OnUMAAvatarCreated;
                generator.CharacterUpdated += () =>
                {
                    m_animator = GetComponentInChildren<Animator>(); // Animator gets deleted when loading avatar model, so re-fetch it
                };
            }
            else
            {
                m_animator = GetComponentInChildren<Animator>();
                m_weaponSockets = GetComponentInChildren<AvatarPrefabSettings>().weaponSockets;
                OnLoadEquipment();
            }
            m_character = GetComponent<Character>();
        }

        private void OnUMAAvatarCreated()
        {
            AvatarPrefabSettings avatarPrefab = GetComponentInChildren<AvatarPrefabSettings>();
            m_animator = GetComponentInChildren<Animator>();
            m_weaponSockets = avatarPrefab.weaponSockets;

            OnLoadEquipment();
        }

        private void OnLoadEquipment()
        {
            EquipWeapon();
            EquipQuiver();
        }

        private void Update()
        {
            if (m_animator != null)
            {
                // Both parameters are pushed every frame, so the animator follows the Inspector
                // toggle and whether an arrow is in hand.
                m_animator.SetBool("HasArrowInHand", m_projectileInstance != null);
                m_animator.SetBool("IsAttacking", m_attack);
            }
        }

        public void OnInstantiateProjectile()
        {
            // Requires a bow and a loaded arrow projectile. The check on the held instance keeps a
            // second arrow from being spawned into the hand.
            if (m_weapon.type == EquipableType.Bow && m_arrowProjectile != null && m_projectileInstance == null)
            {
                Transform offhand = FindWeaponSocket(m_weapon.secondaryHandSocket.name);
                m_projectileInstance = m_arrowProjectile.Spawn();
                // Parenting with worldPositionStays false lets the socket offsets below apply in
                // the hand's local space.
                m_projectileInstance.transform.SetParent(offhand, false);
                m_projectileInstance.transform.localPosition = m_weapon.secondaryHandSocket.positionOffset;
                m_projectileInstance.transform.localRotation = Quaternion.Euler(m_weapon.secondaryHandSocket.rotationOffset);
            }
        }

        public void OnFireProjectile()
        {
            StartCoroutine(OnFireProjectileInternal());
        }

        public void OnCancelProjectile()
        {
            if (m_projectileInstance != null)
            {
                // Cancelling expires the arrow and forgets it, while hiding and showing only
                // toggle it and keep the reference.
                m_projectileInstance.Expire();
                m_projectileInstance = null;
            }
        }

        public void OnHideProjectile()
        {
            if (m_projectileInstance != null)
            {
                m_projectileInstance.gameObject.SetActive(false);
            }
        }

        public void OnShowProjectile()
        {
            if (m_projectileInstance != null)
            {
                m_projectileInstance.gameObject.SetActive(true);
            }
        }

        public void OnDrawBowStringBegin()
        {
            if (m_bowIK) // Need to check null with bool operator
            {
                m_bowIK.Draw();
            }
        }

        public void OnDrawBowStringEnd()
        {
            if (m_bowIK) // Need to check null with bool operator
            {
                m_bowIK.Release();
            }
        }

        private IEnumerator OnFireProjectileInternal()
        {
            // The release waits until the end of the frame, and the arrow is unparented one frame
            // before it gets its attacker and is fired. The held-arrow check runs after each wait
            // because a cancel in between may already have cleared it.
            yield return new WaitForEndOfFrame();
            if (m_weapon.type == EquipableType.Bow && m_projectileInstance != null)
            {
                m_projectileInstance.transform.parent = null;

                yield return null;

                if (m_projectileInstance == null)
                {
                    yield break;
                }

                IAttackStatus attackStatus = m_projectileInstance.GetComponent<IAttackStatus>();
                if (attackStatus != null)
                {
                    // Each of these components found on the arrow is given the dummy's Character;
                    // either one may be absent.
                    attackStatus.SetAttacker(m_character);
                }
                IProjectileController arrowController = m_projectileInstance.GetComponent<IProjectileController>();
                if (arrowController != null)
                {
                    arrowController.SetAttacker(m_character);
                }
                m_projectileInstance.OnFired();
                m_projectileInstance = null;
            }
        }

        private void EquipWeapon()
        {
            m_weapon = ItemDatabase.GetEquipable(m_weaponItemID);
            // Only bows and rifles are equipped; any other item type, or an unknown ID, leaves the
            // dummy unarmed.
            if (m_weapon == null || (m_weapon.type != EquipableType.Bow && m_weapon.type != EquipableType.Rifle))
            {
                return;
            }
            GameObject model = LoadItemModel(m_weapon);
            if (model != null)
            {
                Transform instance = Instantiate(model).transform;
                if (m_weapon != null && instance != null)
                {
                    Transform mainhand = FindWeaponSocket(m_weapon.primaryHandSocket.name);
                    if (mainhand != null)
                    {
                        instance.SetParent(mainhand);
                        instance.localPosition = m_weapon.primaryHandSocket.positionOffset;
                        instance.localEulerAngles = m_weapon.primaryHandSocket.rotationOffset;
                    }
                    // If the model has a BowIK, its goal is set to the off-hand socket with that
                    // socket's offsets.
                    m_bowIK = instance.GetComponent<BowIK>();
                    if (m_bowIK != null)
                    {
                        Transform offhand = FindWeaponSocket(m_weapon.secondaryHandSocket.name);
                        m_bowIK.SetIKGoal(offhand, m_weapon.secondaryHandSocket.positionOffset, Quaternion.Euler(m_weapon.secondaryHandSocket.rotationOffset));
                    }
                }
            }
        }

        private void EquipQuiver()
        {
            m_quiver = ItemDatabase.GetEquipable(m_quiverItemID);
            if (m_quiver == null || m_quiver.type != EquipableType.Quiver)
            {
                return;
            }
            GameObject model = LoadItemModel(m_quiver);
            Transform back = null;

            if (model != null)
            {
                back = Instantiate(model).transform;
            }
            if (back != null)
            {
                Transform socket = FindWeaponSocket(m_quiver.primaryHolsterSocket.name);
                if (socket != null)
                {
                    back.SetParent(socket);
                    back.localPosition = m_quiver.primaryHolsterSocket.positionOffset;
                    back.localEulerAngles = m_quiver.primaryHolsterSocket.rotationOffset;
                }
            }

            // The quiver's projectile prefab becomes the arrow template spawned into the hand;
            // this does not depend on the quiver model loading.
            m_arrowProjectile = CombatUtils.InstantiateProjectile(LoadItemProjectilePrefab(m_quiver));
        }

        private GameObject LoadItemModel(EquipableItem item)
        {
            // Both loaders return null when the path is empty or the resource is missing, logging
            // a warning or an error respectively.
            if (!string.IsNullOrEmpty(item.weaponModelPath))
            {
                GameObject prefab = Resources.Load<GameObject>(item.weaponModelPath);
                if (prefab == null)
                {
                    Debug.LogError("Failed to load model for item " + item.name);
                }
                return prefab;
            }
            else
            {
                Debug.LogWarning("You did not assign a model path for the item " + item.name);
            }
            return null;
        }

        private GameObject LoadItemProjectilePrefab(EquipableItem item)
        {
            if (!string.IsNullOrEmpty(item.projectilePrefabPath))
            {
                GameObject prefab = Resources.Load<GameObject>(item.projectilePrefabPath);
                if (prefab == null)
                {
                    Debug.LogError("Failed to load attack prefab for item " + item.name);
                }
                return prefab;
            }
            else
            {
                // An empty projectile path is expected for melee and bow items, so only other
                // types get a warning.
                if (item.type != EquipableType.Melee && item.type != EquipableType.Bow)
                {
                    Debug.LogWarning("You did not assign an attack prefab path for item " + item.name);
                }
            }
            return null;
        }

        private Transform FindWeaponSocket(string name)
        {
            // Returns the first socket whose name matches exactly, or null if none does.
            foreach (Transform socket in m_weaponSockets)
            {
                if (socket.name == name)
                {
                    return socket;
                }
            }
            return null;
        }
    }
}
