/*
 * Idle behaviour: the bot only gets its Move and Fire cleared through the base Init.
 */
using UnityEngine;
using UnityEngine.AI;

namespace ThrowIO
{
    public class BotLogicEmpty : BotLogicBase
    {
        public override void Init(BotController controller) {
            base.Init(controller);
        }
    }
}
