/*
 * Checks the in-memory user list. A user validates only with its own password and an unknown name
 * fails. Removing a user drops it from lookups, validation and the name list, and Clear then
 * empties the rest.
 */
using Xunit;

namespace ValteMex.Sftp.Shared.Tests
{
    public class SftpUsersTests
    {
        [Fact]
        public void AddedUserValidatesOnlyWithItsPasswordUntilRemoved()
        {
            var users = new SftpUsers();
            users.Add("alice", "secret");
            users.Add("bob", "other");

            Assert.True(users.Validate("alice", "secret"));
            Assert.False(users.Validate("alice", "other"));
            Assert.False(users.Validate("carol", "secret"));

            users.Remove("alice");

            Assert.False(users.ContainsUser("alice"));
            Assert.False(users.Validate("alice", "secret"));
            Assert.Equal(new[] { "bob" }, users.GetUsernames());
            users.Clear();
            Assert.Equal(0, users.Count);
        }
    }
}
