using System;
using System.IO;
using System.Net;
using TorneVik.Common;
using TorneVik.Common.PrizeBoxes;
using TorneVik.Dice.Common;
using Xunit;

namespace Dice.Tests
{
    /// <summary>
    /// Round trips through the model that Bootstrap loads by name, as the network framework and the server
    /// stand-in call it.
    /// </summary>
    public class SerializersTests
    {
        private readonly Dice.Client.Serializers _model = new Dice.Client.Serializers();

        private byte[] Bytes(object value)
        {
            var stream = new MemoryStream();
            _model.Serialize(stream, value);
            return stream.ToArray();
        }

        /// <summary>
        /// Reads the bytes back, and checks that the result writes the same bytes again.
        /// </summary>
        private T RoundTrip<T>(T value)
        {
            byte[] bytes = Bytes(value);
            var result = (T)_model.Deserialize(new MemoryStream(bytes), null, typeof(T));
            Assert.Equal(bytes, Bytes(result));
            return result;
        }

        [Fact]
        public void GameReplyWithPlayersAndRollsRoundTrips()
        {
            var rolls = new[] { new[] { new Roll { Die = 6, Kept = true }, new Roll { Die = 2 } }, new[] { new Roll { Die = 5 } } };
            var game = new GameDto
                {
                    GameId = "g1",
                    CreatedDate = new DateTime(2020, 5, 1, 12, 0, 0),
                    CurrentPlayerId = 7,
                    Version = 3,
                    Player1 = new PlayerDto { UserId = 7, Name = "ann", Score = 12, RolledDice = new[] { 6, 2, 5 }, Rolls = rolls },
                    Player2 = new PlayerDto { UserId = 9, Name = "bob" }
                };

            Response<GameGetResponse> reply = RoundTrip(Response.Success(new GameGetResponse { Game = game, BonusRollCount = 2 }));

            Assert.True(reply.IsSuccess);
            Assert.Null(reply.Error);
            Assert.Equal("g1", reply.Data.Game.GameId);
            Assert.Equal(2, reply.Data.BonusRollCount);
            PlayerDto player = reply.Data.Game.Player1;
            Assert.Equal(new[] { "ann", "bob" }, new[] { player.Name, reply.Data.Game.Player2.Name });
            Assert.Equal(new[] { 6, 2, 5 }, player.RolledDice);
            Assert.Equal(2, player.Rolls.Length);
            Assert.True(player.Rolls[0][0].Kept);
            Assert.Equal(new[] { 6, 2 }, new[] { player.Rolls[0][0].Die, player.Rolls[0][1].Die });
            Assert.Equal(5, player.Rolls[1][0].Die);
        }

        /// <summary>
        /// A game reply takes the runtime route, a prize box reply has its own Write and Read pair.
        /// </summary>
        [Fact]
        public void FailedReplyKeepsIsSuccessFalseAndItsError()
        {
            var error = new Error(2016, "expired") { StatusCode = HttpStatusCode.NotFound };

            Response<GameGetResponse> game = RoundTrip(Response.Failure<GameGetResponse>(error));
            Response<PrizeBoxDto> prizeBox = RoundTrip(Response.Failure<PrizeBoxDto>(error));

            foreach (Response reply in new Response[] { game, prizeBox })
            {
                Assert.False(reply.IsSuccess);
                Assert.Equal(2016, reply.Error.ErrorCode);
                Assert.Equal("expired", reply.Error.Message);
                Assert.Equal(HttpStatusCode.NotFound, reply.Error.StatusCode);
            }
            Assert.Null(game.Data);
        }

        /// <summary>
        /// A protobuf-net model built from the contract attributes puts Data where the shipped model does, field 101.
        /// </summary>
        [Fact]
        public void ReplyFromAttributeModelReadsBackItsData()
        {
            var stream = new MemoryStream();
            ProtoBuf.Meta.RuntimeTypeModel.Create().Serialize(stream, Response.Success(new GameGetResponse { BonusRollCount = 2 }));
            stream.Position = 0;

            var reply = (Response<GameGetResponse>)_model.Deserialize(stream, null, typeof(Response<GameGetResponse>));

            Assert.Equal(2, reply.Data.BonusRollCount);
        }
    }
}
