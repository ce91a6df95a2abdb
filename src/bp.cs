public class bp<T1, T2>
{
    public T1 key;
    public T2 cards;

    public bp(T1 key, T2 cards)
    {
        this.key = key;
        this.cards = cards;
    }
}
