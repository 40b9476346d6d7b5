// Stand-in for billing (the user's plan), not rebuilt: it answers unpaid, a plan of 0 games.
// Only a test's own call sets another plan.
public static class Billing
{
    public static int PlanGames { get; private set; }

    public static void SetPlanForTest(int games) => PlanGames = games;
}
