/*
 * Holds a user's profile and subscription state; the parameterless constructor gives an empty user
 * with Id -1. Instances are built from explicit values or from an API response, and only the
 * subscription flag and the last check time can change afterwards.
 */
using System;

using Dalvator.SkrApi;

namespace Dalvator {
    public sealed class User {
        public int Id { get; } = -1;
        public string FirstName { get; } = "";
        public string LastName { get; } = "";
        public string Email { get; } = "";
        public bool SubscriptionActive { get; set; }
        public string PlanId { get; } = "";
        public DateTimeOffset LastSuccessfulCheckAt { get; set; } = DateTimeOffset.FromUnixTimeSeconds(0);

        /// <summary>
        /// -1 is the value left by the parameterless constructor, and IsEmpty tests only the id.
        /// </summary>
        public bool IsEmpty => Id == -1;

        public User() {
        }

        public User(int id, string firstName, string lastName, string email, bool subscriptionActive, string planId, DateTimeOffset lastSuccessfulCheckAt) {
            Id = id;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            SubscriptionActive = subscriptionActive;
            PlanId = planId;
            LastSuccessfulCheckAt = lastSuccessfulCheckAt;
        }

        /// <summary>
        /// LastSuccessfulCheckAt is not taken from the response and stays at the Unix epoch until
        /// assigned.
        /// </summary>
        public User(UserResponseDto responseDto) {
            Id = responseDto.Id;
            FirstName = responseDto.FirstName;
            LastName = responseDto.LastName;
            Email = responseDto.Email;
            SubscriptionActive = responseDto.SubscriptionActive;
            PlanId = responseDto.PlanId;
        }
    }
}
