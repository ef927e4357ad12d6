// Stand-in for a RAIN AI behaviour tree (the AI's mind): rules read working memory and drive the body's animator and movement.
using System;
using System.Collections.Generic;
using System.Globalization;
using RAIN.Core;
using UnityEngine;

namespace RAIN.BehaviorTrees
{
    /// <summary>
    /// The AI's mind: on every tick, after the elements' Pre, each rule whose condition holds runs its
    /// action, in order. The animator is the body's (or its children's).
    /// </summary>
    [Serializable]
    public class BehaviorTree
    {
        static readonly string[] s_operators = { "==", "!=", "<=", ">=", "<", ">" };

        [SerializeField] private List<BTRule> m_rules = new List<BTRule>();

        public IList<BTRule> Rules
        {
            get { return m_rules; }
        }

        internal void Tick(AI ai)
        {
            Animator animator = ai.Body.GetComponentInChildren<Animator>();
            foreach (BTRule rule in m_rules)
            {
                if (!Holds(ai, rule.Condition))
                {
                    continue;
                }

                switch (rule.Action)
                {
                    case BTAction.SetTrigger: if (animator != null) animator.SetTrigger(rule.Parameter); break;
                    case BTAction.SetBool: if (animator != null) animator.SetBool(rule.Parameter, rule.Value != 0f); break;
                    case BTAction.SetFloat: if (animator != null) animator.SetFloat(rule.Parameter, rule.Value); break;
                    case BTAction.MoveTo: MoveTo(ai, ai.WorkingMemory.GetItem(rule.Parameter), rule.Value); break;
                }
            }
        }

        private static bool Holds(AI ai, string condition)
        {
            foreach (string part in (condition ?? "").Split(new[] { "&&" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string clause = part.Trim();
                string op = Array.Find(s_operators, o => clause.Contains(o));
                if (op == null)
                {
                    bool negated = clause.StartsWith("!");
                    if ((ToNumber(ai.WorkingMemory.GetItem(clause.TrimStart('!').Trim())) != 0) == negated)
                    {
                        return false;
                    }
                    continue;
                }

                int at = clause.IndexOf(op);
                double left = ToNumber(ai.WorkingMemory.GetItem(clause.Substring(0, at).Trim()));
                string text = clause.Substring(at + op.Length).Trim();
                double right = text == "true" ? 1 : text == "false" ? 0 : double.Parse(text, CultureInfo.InvariantCulture);
                bool holds = op == "==" ? left == right : op == "!=" ? left != right : op == "<" ? left < right :
                    op == "<=" ? left <= right : op == ">" ? left > right : left >= right;
                if (!holds)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>A bool reads 1 or 0, a number itself, any other value 1 when set and 0 when missing.</summary>
        private static double ToNumber(object value)
        {
            if (value is bool)
            {
                return (bool)value ? 1 : 0;
            }
            return value is IConvertible && !(value is string) ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : value != null ? 1 : 0;
        }

        /// <summary>
        /// The target is a Vector3, GameObject or Transform in memory; the body moves on the ground
        /// plane, through its CharacterController when it has one, and never past the target.
        /// </summary>
        private static void MoveTo(AI ai, object target, float speed)
        {
            Vector3? position = target is Vector3 ? (Vector3)target : target is GameObject ? ((GameObject)target).transform.position :
                target is Transform ? ((Transform)target).position : (Vector3?)null;
            if (position == null)
            {
                return;
            }

            Transform body = ai.Body.transform;
            Vector3 offset = position.Value - body.position;
            offset.y = 0f;
            if (offset.magnitude < 0.001f)
            {
                return;
            }

            body.rotation = Quaternion.LookRotation(offset);
            float step = speed * Time.deltaTime;
            Vector3 motion = offset.magnitude > step ? offset.normalized * step : offset;
            CharacterController controller = ai.Body.GetComponent<CharacterController>();
            if (controller != null && controller.enabled)
            {
                controller.Move(motion);
            }
            else
            {
                body.position += motion;
            }
        }
    }
}
