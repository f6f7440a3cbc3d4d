/*
 * Loads a client's selling restrictions from the local SQLite database and answers membership
 * checks against them. The constructor reads the representative-pair and group-pair block tables
 * once under the connection's lock. Initialize then fills the per-client sets of group, subgroup
 * and product ids from the client's business sector, concept, city and state. The pair-block
 * checks compare a candidate against the PedidoProduto entries already in S.Instance.Produtos and
 * report the first one that conflicts.
 */
using commerce.DB;
using commerce.Models.Pedidos;
using commerce.Util;
using commerce.Infrastructure;
using SQLite;
using Nextdata.Extensions.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using A;

namespace commerce
{
	internal class Filters
	{
		/// <summary>
		/// Null until Initialize runs. It then holds the groups whose city matches the client's
		/// city, compared in upper case.
		/// </summary>
		internal HashSet<Guid> GroupsAllowedByProvenance;
		// The sets Initialize leaves unassigned for a client without a business sector, concept
		// or state start empty: for such a client they hold no group, subgroup or product.
		internal HashSet<Guid> GroupsAllowedByActivityBranch = new HashSet<Guid>();
		internal HashSet<Guid> GroupsAllowedByConcept = new HashSet<Guid>();
		/// <summary>
		/// Null until Initialize runs, so IsProductGroupBonusByClient throws if it is called before
		/// then.
		/// </summary>
		internal HashSet<Guid> GroupsAllowedByBonification;
		internal HashSet<Guid> SubGroupsAllowedByActivityBranch = new HashSet<Guid>();
		internal HashSet<Guid> SubGroupsAllowedByConcept = new HashSet<Guid>();
		internal HashSet<Guid> ProductsAllowedByActivityBranch = new HashSet<Guid>();
		internal HashSet<Guid> ProductsAllowedByConcept = new HashSet<Guid>();
		/// <summary>
		/// Filled from PRODUTOBCLI with product ids, not group ids, for this client. It is null
		/// until Initialize runs.
		/// </summary>
		internal HashSet<Guid> GroupsAllowedByProvenance_AllClients;
		
		/// <summary>
		/// Loaded once by the constructor and not reloaded by Initialize, so every client checked
		/// through this instance sees the same pair rows.
		/// </summary>
		protected List<REPBLQREPRES> RepresBlqDB;
		protected List<PRDGBLQPRDG> GroupsBlqDB;

		/// <summary>
		/// Starts empty and is replaced only for a client with a state. For a client without one,
		/// IsBlockedBrandStock stays false.
		/// </summary>
		internal List<Infrastructure.Tuple<Guid, Guid>> BrandAndStockBlocked = new List<Infrastructure.Tuple<Guid, Guid>>();

		// The client's group and subgroup sets (an order refuses, and the product filter hides, the
		// groups in them) and the blocked brand/stock pairs, under the names their callers use.
		internal HashSet<Guid> dB => GroupsAllowedByProvenance;
		internal HashSet<Guid> dC => GroupsAllowedByActivityBranch;
		internal HashSet<Guid> dc => GroupsAllowedByConcept;
		internal HashSet<Guid> db => GroupsAllowedByBonification;
		internal HashSet<Guid> dd => SubGroupsAllowedByActivityBranch;
		internal HashSet<Guid> dD => SubGroupsAllowedByConcept;
		internal List<Infrastructure.Tuple<Guid, Guid>> dg => BrandAndStockBlocked;



		/// <summary>
		/// Reads every row of both block tables into memory, so GetBlockedRepres and
		/// GetBlockedGroup run as LINQ-to-objects without touching the database.
		/// </summary>
		internal Filters()
		{
			var DB = Database.GetConnection(false);


			using (DB.Lock())
			{
				RepresBlqDB = DB.Table<REPBLQREPRES>().ToList();
				GroupsBlqDB = DB.Table<PRDGBLQPRDG>().ToList();
			}

		}

		/// <summary>
		/// Takes the connection lock once for all the queries. The sector, concept and state sets
		/// are loaded only when the matching id on the client is not Guid.Empty.
		/// </summary>
		internal void Initialize(CLIENTE cliente)
		{
			var DB = Database.GetConnection(false);

			using (DB.Lock())
			{
				GroupsAllowedByBonification = DB.Table<PRODGRPBCLI>()
					.Where(p => p.ID_CLIENTE == cliente.CLIENTE_ID)
					.Select(p => p.ID_PRODGRUPO)
					.Distinct()
					.ToList()
					.ToHashSet();

				if (cliente.ID_RAMOATIVIDADE != Guid.Empty)
				{
					GroupsAllowedByActivityBranch = DB.Table<PRDGRPRATIV>()
					.Where(p => p.ID_RAMOATIVIDADE == cliente.ID_RAMOATIVIDADE)
					.Select(p => p.ID_PRODGRUPO)
					.ToList()
					.ToHashSet();

					SubGroupsAllowedByActivityBranch = DB.Table<PRDSUBGRATIV>()
					.Where(p => p.ID_RAMOATIVIDADE == cliente.ID_RAMOATIVIDADE)
					.Select(p => p.ID_PRODSUBGRUPO)
					.ToList()
					.ToHashSet();

					ProductsAllowedByActivityBranch = DB.Table<PRDRATIV>()
					.Where(p => p.ID_RAMOATIVIDADE == cliente.ID_RAMOATIVIDADE)
					.Select(p => p.ID_PRODUTO)
					.ToList()
					.ToHashSet();
				}

				if (cliente.ID_CLICONCEITO != Guid.Empty)
				{
					GroupsAllowedByConcept = DB.Table<PRDGRPCCONC>()
					.Where(p => p.ID_CLICONCEITO == cliente.ID_CLICONCEITO)
					.Select(p => p.ID_PRODGRUPO)
					.ToList()
					.ToHashSet();

					SubGroupsAllowedByConcept = DB.Table<PRDSUBGCCONC>()
					.Where(p => p.ID_CLICONCEITO == cliente.ID_CLICONCEITO)
					.Select(p => p.ID_PRODSUBGRUPO)
					.ToList()
					.ToHashSet();

					ProductsAllowedByConcept = DB.Table<PRDCCONC>()
					.Where(p => p.ID_CLICONCEITO == cliente.ID_CLICONCEITO)
					.Select(p => p.ID_PRODUTO)
					.ToList()
					.ToHashSet();
				}

				GroupsAllowedByProvenance_AllClients = DB.Table<PRODUTOBCLI>()
					.Where(p => p.ID_CLIENTE == cliente.CLIENTE_ID)
					.Select(p => p.ID_PRODUTO)
					.ToList()
					.ToHashSet();


				GroupsAllowedByProvenance = DB.Table<PRDGRPBCID>()
					.Where(p => p.CIDADE.ToUpper() == cliente.CIDADE.ToUpper())
					.Select(p => p.ID_PRODGRUPO)
					.ToList()
					.ToHashSet();


				if (cliente.ID_UF != Guid.Empty)
				{
					// A row with a null CIDADE applies to the whole state, while other rows apply
					// only to a matching city. For example, for a client in "Santos", the rows
					// (state, null) and (state, "SANTOS") match, but (state, "Campinas") does not.
					// ToList runs the query before the tuples are built in memory.
					BrandAndStockBlocked = DB.Table<MARCABLOQESTLOCUF>()
					.Where(p => p.ID_UF == cliente.ID_UF && (p.CIDADE == null || p.CIDADE.ToUpper() == cliente.CIDADE.ToUpper()))
					.ToList()
					.Select(p => new Infrastructure.Tuple<Guid, Guid>(p.ID_MARCA, p.ID_ESTOQUELOC))
					.Distinct()
					.ToList();
				}
			}

		}


		internal bool IsProductGroupBonusByClient(Guid productGroupID)
		{
			return GroupsAllowedByBonification.Contains(productGroupID);
		}

		internal bool IsProductGroupConceptBonusByClient(Guid productGroupID)
		{
			return GroupsAllowedByConcept.Contains(productGroupID);
		}

		internal bool IsProductGroupBonusByActivityBranchByClient(Guid productGroupID)
		{
			return GroupsAllowedByActivityBranch.Contains(productGroupID);
		}

		internal bool IsProductGroupBonusByActivityBranchByClientSubGrupos(Guid productGroupID)
		{
			return SubGroupsAllowedByActivityBranch.Contains(productGroupID);
		}

		/// <summary>
		/// Checks the product set, so the argument is a product id despite its name.
		/// </summary>
		internal bool IsProductGroupBonusByActivityBranchByClientProdutos(Guid productGroupID)
		{
			return ProductsAllowedByActivityBranch.Contains(productGroupID);
		}

		internal bool IsProductGroupConceptBonusByClientSubGrupos(Guid productGroupID)
		{
			return SubGroupsAllowedByConcept.Contains(productGroupID);
		}

		internal bool IsProductGroupConceptBonusByClientProdutos(Guid productGroupID)
		{
			return ProductsAllowedByConcept.Contains(productGroupID);
		}

		internal bool IsProductGroupBonusByProvenanceProducts(Guid productGroupID)
		{
			return GroupsAllowedByProvenance_AllClients.Contains(productGroupID);
		}

		/// <summary>
		/// A row (A, B) at one stock location is symmetric. Passing A yields B and passing B yields
		/// A. The final Where drops the representative itself, so a row pairing it with itself
		/// blocks nothing. An empty RepresId returns false and Guid.Empty.
		/// </summary>
		internal bool GetBlockedRepres(Guid EstoqueLocId, Guid RepresId, out Guid represBlocked)
		{
			if (RepresId != Guid.Empty)
			{
				IEnumerable<Guid> repres = RepresBlqDB
						.Where(p => p.ID_ESTOQUELOC == EstoqueLocId && p.ID_REPRES1 == RepresId)
						.Select(p => p.ID_REPRES2)
					.Union(RepresBlqDB
						.Where(p => p.ID_ESTOQUELOC == EstoqueLocId && p.ID_REPRES2 == RepresId)
						.Distinct()
						.Select(p => p.ID_REPRES1))
					.Where(p => p != RepresId);



				// repres is deferred, so the Union and Where run again for each item tested until
				// one matches.
				PedidoProduto pedprod = S.Instance.Produtos.FirstOrDefault(p => repres.Contains(p.ID_REPRES));

				if (pedprod != null)
				{
					represBlocked = pedprod.ID_REPRES;
					return true;
				}
			}

			represBlocked = Guid.Empty;
			return false;
		}

		/// <summary>
		/// Uses the same symmetric pair rule as GetBlockedRepres, applied to product groups in
		/// GroupsBlqDB. It reports the group of the first conflicting item.
		/// </summary>
		internal bool GetBlockedGroup(Guid EstoqueLocId, Guid GrupoId, out Guid gruposBlocked)
		{
			if (GrupoId != Guid.Empty)
			{
				IEnumerable<Guid> bloq = GroupsBlqDB
						.Where(p => p.ID_ESTOQUELOC == EstoqueLocId && p.ID_PRODGRUPO1 == GrupoId)
						.Distinct()
						.Select(p => p.ID_PRODGRUPO2)
					.Union(GroupsBlqDB
						.Where(p => p.ID_ESTOQUELOC == EstoqueLocId && p.ID_PRODGRUPO2 == GrupoId)
						.Distinct()
						.Select(p => p.ID_PRODGRUPO1))
					.Where(p => p != GrupoId);



				PedidoProduto pedprod = S.Instance.Produtos.FirstOrDefault(p => bloq.Contains(p.ID_PRODGRUPO));

				if (pedprod != null)
				{
					gruposBlocked = pedprod.ID_PRODGRUPO;
					return true;
				}
			}

			gruposBlocked = Guid.Empty;
			return false;
		}


		/// <summary>
		/// Lets callers skip the pair lookups when the constructor loaded no block rows.
		/// </summary>
		internal bool HasRepresBlocks => RepresBlqDB.Count > 0;

		internal bool HasGroupsBlocks => GroupsBlqDB.Count > 0;

		/// <summary>
		/// Matches only when both the brand and the stock location of one pair equal the arguments.
		/// </summary>
		internal bool IsBlockedBrandStock(Guid marca, Guid estoqueloc)
		{
			return BrandAndStockBlocked.Any(p => p.Item1 == marca && p.Item2 == estoqueloc);
		}
	}
}
