/*
 * Stores a password hash for each username and is exposed to COM. Entries load from XML user
 * elements, and new users get a freshly salted SHA-512 hash. Logins are checked through the
 * validator, and entries are written back as XML. Each entry keeps the scheme it was stored with,
 * so legacy SHA-1 entries survive a load-and-save cycle unchanged.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ValteMex.Sftp.Shared.HashGenerators;

namespace ValteMex.Sftp.Shared
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("EBDBB05C-8E4B-4cd4-A5FF-B4889B1B6A23")]
    public sealed class SftpUsers
    {
        /// <summary>
        /// Keys use the default case-sensitive string comparer, so "Bob" and "bob" are different
        /// users.
        /// </summary>
        private Dictionary<string, PasswordHash> _users;
        private readonly IHashValidator hashValidator;


        public SftpUsers()
        {
            _users = new Dictionary<string, PasswordHash>();
            
            // Both constructors pass through here, so every instance hashes with the same
            // validator setup.
            this.hashValidator = new HashValidator(new HashGeneratorFactory());
        }

        internal SftpUsers(XmlElement elem) : this()
        {
            // Each user child supplies a username attribute, a salt attribute and the hash as
            // trimmed text. A missing salt attribute reads as an empty string, which selects the
            // legacy check. When a username repeats, the last element wins.
            foreach (XmlElement uElem in elem.SelectNodes("user"))
            {
                var passwordHash = new PasswordHash { Salt = uElem.GetAttribute("salt"), Hash = uElem.InnerText.Trim() };

                _users[uElem.GetAttribute("username")] = passwordHash;
            }
        }

        

        public void Clear()
        {
            _users.Clear();
        }

        public int Count { get { return _users.Count; } }

        public void Add(string username, string password)
        {
            // Adding an existing username overwrites its entry with a new salt and hash.
            _users[username] = hashValidator.GenerateHash(password);
        }

        public void Remove(string username)
        {
            // Removing a username that is not present does nothing.
            if (_users.ContainsKey(username))
            {
                _users.Remove(username);
            }
        }

        public bool ContainsUser(string username)
        {
            return _users.ContainsKey(username);
        }

        public bool Validate(string username, string password)
        {
            // Unknown usernames fail without any hashing work.
            if (!_users.ContainsKey(username))
            {
                return false;
            }
            return hashValidator.ValidatePassword(password, _users[username]);
        }

        public IEnumerable<string> GetUsernames()
        {
            // Returns the dictionary's live key collection, not a copy. Adding or removing users
            // while enumerating it throws.
            return _users.Keys;
        }
        

        internal void Serialize(XmlElement elem)
        {
            foreach (string username in _users.Keys)
            {
                var passwordHash = _users[username];
                XmlElement uElem = elem.OwnerDocument.CreateElement("user");
                uElem.SetAttribute("username", username);

                // The salt attribute is written only when a salt exists, so a legacy entry reloads
                // with an empty salt and stays legacy.
                if (!string.IsNullOrEmpty(passwordHash.Salt))
                {
                    uElem.SetAttribute("salt", passwordHash.Salt);
                }
                
                // New user elements are appended after any children elem already has.
                uElem.InnerText = passwordHash.Hash;

                elem.AppendChild(uElem);
            }
        }
    }
}
