/*
 * Contract for a panel identified by a Guid.
 */
using System;

namespace CardCreator.Models
{
    public interface IPanel
    {
        Guid Id { get; }
    }
}
