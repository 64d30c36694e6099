using System;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common
{
    /// <summary>
    /// Keeps the user's stamina: below the cap one point comes back each
    /// GlobalCommon.StaminaRefillInterval, counted down in UserData.StaminaRefillCountDown.
    /// </summary>
    public class UserStaminaManager : MonoBehaviour
    {
        public static UserStaminaManager Instance;

        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        private void Update()
        {
            RegainStamina(ClientUserDataManager.Instance.UserData, TimeSpan.FromSeconds(Time.deltaTime));
        }

        /// <summary>
        /// Counts the refill down by the time that passed; the game server counts the same way.
        /// </summary>
        public static void RegainStamina(UserData userData, TimeSpan elapsed)
        {
            var maxStamina = GlobalCommon.GetUserMaxStamina(userData.DoubleStamina);
            if (userData.CurrentStamina >= maxStamina)
            {
                // At the cap the countdown waits at a full interval for the next spending.
                userData.StaminaRefillCountDown = GlobalCommon.StaminaRefillInterval;
                return;
            }

            userData.StaminaRefillCountDown -= elapsed;
            while (userData.StaminaRefillCountDown <= TimeSpan.Zero && userData.CurrentStamina < maxStamina)
            {
                userData.CurrentStamina++;
                userData.StaminaRefillCountDown += GlobalCommon.StaminaRefillInterval;
            }
        }

        /// <summary>
        /// Without canExceedMax the stamina stops at the user's cap.
        /// </summary>
        public void AddStamina(int stamina, bool canExceedMax)
        {
            var userData = ClientUserDataManager.Instance.UserData;
            var newStamina = userData.CurrentStamina + stamina;
            if (!canExceedMax)
            {
                newStamina = Math.Min(newStamina, GlobalCommon.GetUserMaxStamina(userData.DoubleStamina));
            }

            userData.CurrentStamina = newStamina;
        }

        /// <summary>
        /// A fight takes one stamina point.
        /// </summary>
        public void DedecutStamina()
        {
            ClientUserDataManager.Instance.UserData.CurrentStamina--;
        }
    }
}
