using System.Collections.Generic;
using System.Windows;

namespace NS_Controls
{
    /// <summary>
    /// One place in the CardPanel layout tree: a seat either holds a card or, split into smaller
    /// seats, holds them in cards.
    /// </summary>
    public class CardSeat
    {
        public Rect rect;
        public CardSeat parent;
        public Card card;
        public List<CardSeat> cards = new List<CardSeat>();
        public bool isFill;
        public enumCardType cardType;

        /// <summary>
        /// Shifts the seat and everything in it by offset and moves the cards there.
        /// </summary>
        public void Move(Vector offset)
        {
            rect.Offset(offset);
            foreach (CardSeat seat in cards)
            {
                seat.Move(offset);
            }
            if (card != null)
            {
                CardPanel.AnimateArrange(card, rect.X, rect.Y);
            }
        }

        /// <summary>
        /// Puts the held card, and those of the seats inside, at their seats' places.
        /// </summary>
        public void Init()
        {
            if (card != null)
            {
                card.cardseat = this;
                CardPanel.AnimateArrange(card, rect.X, rect.Y);
            }
            foreach (CardSeat seat in cards)
            {
                seat.Init();
            }
        }

        public void Clear()
        {
            foreach (CardSeat seat in cards)
            {
                seat.Clear();
            }
            cards.Clear();
            if (card != null && card.cardseat == this)
            {
                card.cardseat = null;
            }
            card = null;
            parent = null;
            isFill = false;
        }
    }
}
