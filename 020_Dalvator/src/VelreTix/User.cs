/*
 * Holds a user's identity, which is fixed after construction, along with a settable subscription
 * status and the time of the last successful check.
 */
using System;

namespace VelreTix
{
    public sealed class User
    {
        public int Id { get; } = -1;
        public string FirstName { get; } = "";
        public string LastName { get; } = "";
        public string Email { get; } = "";
        public bool SubscriptionActive { get; set; } = false;
        public DateTimeOffset LastSuccessfulCheckAt { get; set; } = DateTimeOffset.FromUnixTimeSeconds(0);
        /// <summary>
        /// An Id of -1 marks the empty user; it is the default left by the parameterless
        /// constructor.
        /// </summary>
        public bool IsEmpty => Id == -1;

        public User() { }

        public User(int id, string firstName, string lastName, string email, bool subscriptionActive, DateTimeOffset lastSuccessfulCheckAt)
        {
            Id = id;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            SubscriptionActive = subscriptionActive;
            LastSuccessfulCheckAt = lastSuccessfulCheckAt;
        }

        /// <summary>
        /// LastSuccessfulCheckAt is not taken from the response and stays at the Unix epoch.
        /// </summary>
        public User(SkrApi.UserResponseDto responseDto)
        {
            Id = responseDto.Id;
            FirstName = responseDto.FirstName;
            LastName = responseDto.LastName;
            Email = responseDto.Email;
            SubscriptionActive = responseDto.SubscriptionActive;
        }
    }
}
