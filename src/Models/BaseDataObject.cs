/*
 * Gives every model a new GUID string Id and UTC CreatedAt and UpdatedAt values at construction,
 * with property-change support from MvvmHelpers' ObservableObject.
 */
using MvvmHelpers;
using System;

namespace WeltaRa.Zeta.Models
{
    public class BaseDataObject : ObservableObject
    {
        public BaseDataObject()
        {
            Id = Guid.NewGuid().ToString();
            CreatedAt = DateTime.UtcNow;
            UpdatedAt = DateTime.UtcNow;
        }

        public string Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
    }
}
