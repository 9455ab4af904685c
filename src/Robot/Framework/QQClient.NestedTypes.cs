/*
 * Holds small capture classes for QQClient. Each class stores values taken from an enclosing
 * method as fields and exposes predicates or handlers that test cluster, member or recall data
 * against those values. CardMatcher compares an object of unknown type against a card record's
 * ExternalId and QQ through late-bound call sites. Those sites are built on first use and kept in
 * the static CallSiteCache. ExitHandler, ExitScope and ClusterExitContext form a chain: the
 * handler reaches the cluster through its scope, and reaches the client and member filter through
 * the scope's context. All three must be filled in before HandleMemberExit runs.
 */
using Org.Mentalis.Network.ProxySocket;
using Robot.Framework.Entities;
using Robot.Framework.Packets;
using Robot.Framework.SDK;
using Robot.Framework.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Sockets;
using System.Text;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;

namespace Robot.Framework
{
    public sealed partial class QQClient
    {
        private sealed partial class CardMatcher
        {
            /// <summary>
            /// Card record that every matcher method reads ExternalId and QQ from. Nothing in the
            /// class assigns it, so the creator must set it before any match is attempted.
            /// </summary>
            public CardUpdateRecord<uint, uint, string, DateTime> card;

            /// <summary>
            /// Evaluates d.ExternalId == card.ExternalId &amp;&amp; d.QQ == card.QQ at run time
            /// through dynamic binding, so d may be any object that has those two members. If d
            /// lacks either member, the binder throws at run time rather than failing at compile
            /// time.
            /// </summary>
            internal bool MatchesCard(object d)
            {
                // Each call site is created lazily and stored in a static field that all
                // CardMatcher instances share. After the first call, every later call reuses the
                // cached binding instead of binding again.
                if (CallSiteCache.ConvertToBoolSite == null)
                {
                    CallSiteCache.ConvertToBoolSite = CallSite<Func<CallSite, object, bool>>.Create(
                        Binder.Convert(CSharpBinderFlags.None, typeof(bool), typeof(QQClient)));
                }
                if (CallSiteCache.ExternalIdEqualsSite == null)
                {
                    CallSiteCache.ExternalIdEqualsSite = CallSite<Func<CallSite, object, uint, object>>.Create(
                        Binder.BinaryOperation(CSharpBinderFlags.None, ExpressionType.Equal, typeof(QQClient), new CSharpArgumentInfo[]
                        {
                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null),
                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType, null)
                        }));
                }
                if (CallSiteCache.GetExternalIdSite == null)
                {
                    CallSiteCache.GetExternalIdSite = CallSite<Func<CallSite, object, object>>.Create(
                        Binder.GetMember(CSharpBinderFlags.None, "ExternalId", typeof(QQClient), new CSharpArgumentInfo[]
                        {
                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null)
                        }));
                }
                // ExternalId is read and compared first. The QQ member is read only if this
                // comparison does not come out false.
                object externalId = CallSiteCache.GetExternalIdSite.Target(CallSiteCache.GetExternalIdSite, d);
                object result = CallSiteCache.ExternalIdEqualsSite.Target(CallSiteCache.ExternalIdEqualsSite, externalId, card.ExternalId);

                if (CallSiteCache.IsFalseSite == null)
                {
                    CallSiteCache.IsFalseSite = CallSite<Func<CallSite, object, bool>>.Create(
                        Binder.UnaryOperation(CSharpBinderFlags.None, ExpressionType.IsFalse, typeof(QQClient), new CSharpArgumentInfo[]
                        {
                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null)
                        }));
                }
                // IsFalse gives && its short-circuit behaviour. If the ExternalId comparison is
                // false, result stays false and d.QQ is never read. For example, with ExternalId 5
                // against 7 the code skips straight to the final conversion and returns false.
                if (!CallSiteCache.IsFalseSite.Target(CallSiteCache.IsFalseSite, result))
                {
                    if (CallSiteCache.LogicalAndSite == null)
                    {
                        CallSiteCache.LogicalAndSite = CallSite<Func<CallSite, object, object, object>>.Create(
                            Binder.BinaryOperation(CSharpBinderFlags.BinaryOperationLogical, ExpressionType.And, typeof(QQClient), new CSharpArgumentInfo[]
                            {
                                CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null),
                                CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null)
                            }));
                    }
                    if (CallSiteCache.QQEqualsSite == null)
                    {
                        CallSiteCache.QQEqualsSite = CallSite<Func<CallSite, object, uint, object>>.Create(
                            Binder.BinaryOperation(CSharpBinderFlags.None, ExpressionType.Equal, typeof(QQClient), new CSharpArgumentInfo[]
                            {
                                CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null),
                                CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType, null)
                            }));
                    }
                    if (CallSiteCache.GetQQSite == null)
                    {
                        CallSiteCache.GetQQSite = CallSite<Func<CallSite, object, object>>.Create(
                            Binder.GetMember(CSharpBinderFlags.None, "QQ", typeof(QQClient), new CSharpArgumentInfo[]
                            {
                                CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null)
                            }));
                    }
                    object qq = CallSiteCache.GetQQSite.Target(CallSiteCache.GetQQSite, d);
                    object qqEquals = CallSiteCache.QQEqualsSite.Target(CallSiteCache.QQEqualsSite, qq, card.QQ);
                    // Joins the two comparison results with logical-and semantics, which completes
                    // the second half of the dynamic && expression.
                    result = CallSiteCache.LogicalAndSite.Target(CallSiteCache.LogicalAndSite, result, qqEquals);
                }
                // Converts the dynamic result to bool. A result that cannot convert to bool makes
                // this step throw at run time.
                return CallSiteCache.ConvertToBoolSite.Target(CallSiteCache.ConvertToBoolSite, result);
            }

            /// <summary>
            /// Typed counterpart of MatchesCard that matches a Cluster on ExternalId alone.
            /// </summary>
            internal bool MatchesClusterById(Cluster t)
            {
                return t.ExternalId == card.ExternalId;
            }

            /// <summary>
            /// Matches a member on QQ alone, whichever cluster the member belongs to.
            /// </summary>
            internal bool MatchesClusterMemberByQQ(ClusterMember t)
            {
                return t.QQ == card.QQ;
            }
        }

        private sealed class RecallFilter
        {
            /// <summary>
            /// Recall payload whose cluster id, sender QQ and message id together identify the
            /// withdrawn message.
            /// </summary>
            public Packets.x0017InPacket.RecallPB recall;

            /// <summary>
            /// Returns true only when all three values agree, so a message with the same id from
            /// another cluster or another sender does not match. t.Cluster and t.ClusterMember are
            /// dereferenced without a null check.
            /// </summary>
            internal bool MatchesRecallEvent(ReceiveClusterIMQQEventArgs t)
            {
                return t.Cluster.ExternalId == recall.ExternalId
                    && t.ClusterMember.QQ == recall.Detail.QQ
                    && t.MessageId == recall.Detail.Timing.MessageId;
            }
        }

        /// <summary>
        /// State shared by cluster-exit handling: the cluster id, the owning client, the QQ numbers
        /// involved and a reusable member predicate.
        /// </summary>
        private sealed class ClusterExitContext
        {
            public uint ExternalId;
            public QQClient Client;
            public List<uint> QQ;
            public Func<ClusterMember, bool> MemberFilter;

            internal bool MatchesClusterId(Cluster t)
            {
                return t.ExternalId == ExternalId;
            }

            internal bool MatchesMemberQQ(ClusterMember t)
            {
                // Matches the logged-in account's own member entry. It reads Client.User, so
                // Client must be set before the predicate is used.
                return t.QQ == Client.User.QQ;
            }
        }

        /// <summary>
        /// Joins the found cluster with the shared exit context so that each ExitHandler can reach
        /// both.
        /// </summary>
        private sealed class ExitScope
        {
            public Cluster cluster;
            public ClusterExitContext Filter;
        }

        private sealed class ExitHandler
        {
            /// <summary>
            /// Passed unchanged as ClusterMemberAdmin in every event this handler raises.
            /// </summary>
            public ClusterMember admin;
            public ExitScope Scope;

            /// <summary>
            /// Runs once per exiting QQ; the filter is set for each call, so it targets the QQ q.
            /// </summary>
            internal void HandleMemberExit(uint q)
            {
                // The shared MemberFilter is overwritten on each call, so it always holds the
                // predicate for the most recently handled q. Any other code that reads it later
                // sees only that last QQ.
                Scope.Filter.MemberFilter = t => t.QQ == q;
                ClusterMember member = Scope.cluster.members.FirstOrDefault(Scope.Filter.MemberFilter);
                // If q is not in the member list, nothing is removed. The event below is still
                // raised, with ClusterMember set to null.
                if (member != null) Scope.cluster.members.Remove(member);
                // The null-conditional invoke raises nothing when no handler is subscribed. The
                // client itself is passed as the sender.
                Scope.Filter.Client.MemberExitCluster?.Invoke(Scope.Filter.Client, new MemberExitClusterQQEventArgs()
                {
                    Cluster = Scope.cluster,
                    ClusterMember = member,
                    ClusterMemberAdmin = admin
                });
            }
        }

        /// <summary>
        /// Static storage for the dynamic call sites, shared by every instance. A field stays null
        /// until the code that uses it assigns it on first use.
        /// </summary>
        private static class CallSiteCache
        {
            public static CallSite<Func<CallSite, object, object>> ObjectSite;
            public static CallSite<Func<CallSite, object, DateTime, object>> DateTimeArgSite;
            public static CallSite<Func<CallSite, object, bool>> BoolSite;
            public static CallSite<Func<CallSite, object, object>> GetExternalIdSite;
            public static CallSite<Func<CallSite, object, uint, object>> ExternalIdEqualsSite;
            public static CallSite<Func<CallSite, object, object>> GetQQSite;
            public static CallSite<Func<CallSite, object, uint, object>> QQEqualsSite;
            public static CallSite<Func<CallSite, object, object, object>> LogicalAndSite;
            public static CallSite<Func<CallSite, object, bool>> IsFalseSite;
            public static CallSite<Func<CallSite, object, bool>> ConvertToBoolSite;
        }

        public delegate void ExitProgram(bool Restart);
    }
}
