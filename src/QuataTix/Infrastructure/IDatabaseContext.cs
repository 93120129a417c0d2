/*
 * Declares the data-access contract for the program. It holds one EF Core DbSet per stored entity
 * type, switches for automatic saving and change tracking, an undo, an explicit save, and a
 * DbChanged notification that carries no arguments. Callers work through the sets and then call
 * either SaveChanges or UndoChanges.
 */
using System;
using QuataTix.Models.POCO;
using Microsoft.EntityFrameworkCore;

namespace QuataTix.Infrastructure
{
	public interface IDatabaseContext
    {
		bool AutoSaveChangesEnabled { get; set; }
		bool AutoTrackChangesEnabled { get; set; }

        DbSet<Parameter> Parameters { get; set; }
        DbSet<ParameterGroup> ParameterGroups { get; set; }

        DbSet<StatusGroup> StatusGroups { get; set; }
        DbSet<Status> Statuses { get; set; }

        DbSet<Motor> Motors { get; set; }

        DbSet<DriveType> DriveTypes { get; set; }

        DbSet<InstructionType> InstructionTypes { get; set; }

        DbSet<OscilloscopeSignal> OscilloscopeSignals { get; set; }

        DbSet<Description> Descriptions { get; set; }

        DbSet<UpdateCondition> UpdateConditions { get; set; }

        DbSet<Detail> Details { get; set; }

        DbSet<LogicOscilloscopeSignal> LogicOscilloscopeSignals { get; set; }

        DbSet<Unit> Units { get; set; }

        DbSet<SignalGroup> SignalGroups { get; set; }

        DbSet<SamplingRate> SamplingRates { get; set; }

        /// <summary>
        /// Takes only a Parameter, so other entity types have no matching method here.
        /// </summary>
        void SetModifiedStateForParameterEntry(Parameter entry);
        void UndoChanges();
        int SaveChanges();

        event Action DbChanged;
    }
}
