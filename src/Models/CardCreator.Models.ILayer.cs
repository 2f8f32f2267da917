/*
 * Contract for a layer identified by a Guid.
 */
using System;

namespace CardCreator.Models
{
    public interface ILayer
    {
        Guid Id { get; }
    }
}
